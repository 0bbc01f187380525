using JallaLin.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JallaLin.Model
{
    /// <summary>
    /// A SOLIDWORKS document's main path and dependency paths, with a record of the last validation
    /// error.
    /// </summary>
    public class SWDocument
    {
        public SWDocument() { }
        #region Properties

        /// <summary>
        /// This applies to the file name only; directories are not counted.
        /// </summary>
        public static readonly int MAX_NAME_LENGTH = 1000;

        /// <summary>
        /// Document is Part or Assembly
        /// </summary>
        public DocumentType Type { get; set; } = DocumentType.Unknown;

        public bool IsEmptyAssembly { get; set; }

        /// <summary>
        /// Document need saving to continue
        /// </summary>
        public bool NeedsSave { get; set; }

        /// <summary>
        /// Document has errors
        /// </summary>
        public bool HasErrors { get; private set; }

        /// <summary>
        /// Error message "what?"
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Full path of SW file
        /// </summary>
        public string MainFile { get; private set; }

        /// <summary>
        /// Do te paths from it SLDPRT, SWASM, or Not?
        /// </summary>
        public List<string> PathsFromDependencies { get; } = new List<string>();

        /// <summary>
        /// Document Is Inserted To Assembly Before OnOpen
        /// </summary>
        public bool IsVirtual { get; private set; }

        /// <summary>
        /// File name of SW file
        /// </summary>
        private string rootName = "";
        public string RootName
        {
            get { return rootName; }
            set
            {
                // MainFile is set even when the name is rejected; on rejection RootName becomes an
                // empty string and an error is recorded.
                MainFile = value;
                string rootnameValue = Path.GetFileName(value);
                if (ValidateNameLength(value))
                    rootName = rootnameValue;
                else
                {
                    SetErrorMessage(string.Format(Resources.LongName, MAX_NAME_LENGTH));
                    rootName = "";
                }
            }
        }
        private string individualPart;
        public string IndividualPartFullName
        {
            get { return individualPart; }
            set
            {
                // This stores the full path, unlike RootName, which keeps only the file name.
                MainFile = value;
                if (ValidateNameLength(value))
                    individualPart = value;
                else
                {
                    SetErrorMessage(string.Format(Resources.LongName, MAX_NAME_LENGTH));
                    individualPart = "";
                }
            }
        }
        #endregion

        #region Public methods

        public void SetErrorMessage(string errMessage)
        {
            // HasErrors is never reset, and ErrorMessage keeps only the latest message.
            HasErrors = true;
            ErrorMessage = errMessage;
        }

        /// <summary>
        /// All Dependened paths from NodeAdapter
        /// </summary>
        /// <param name="root"></param>
        /// <param name="dependencies"></param>
        public void CollectPathsFromDependencies(string root, string[] dependencies)
        {
            if (Validate(root))
            {
                PathsFromDependencies.Add(root);
            }

            if (dependencies == null) return;

            // Distinct removes exact duplicates only, so "A.SLDPRT" and "a.sldprt" are both kept.
            foreach (string x in dependencies.Distinct())
            {
                if (!Validate(x))
                {
                    continue;
                }

                if (!x.Contains('\\')) continue; //meaning nof file path

                // A name containing '^' is kept only if a file exists at exactly that path.
                if (Path.GetFileName(x).Contains('^') && !File.Exists(x)) continue; //path with "using conf <^abc>" 

                PathsFromDependencies.Add(x);
            }
        }
        #endregion// Public methods

        #region Private methods

        /// <summary>
        /// Validate file name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool Validate(string name)
        {
            // Empty input and invalid path characters are rejected without recording an error;
            // only an overlong name sets one.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            if (name.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            if (!ValidateNameLength(name))
            {
                SetErrorMessage(string.Format(Resources.LongName, MAX_NAME_LENGTH));
                return false;
            }

            name = name.ToUpper();

            // The extension check ignores case: "Bracket.sldprt" passes and "Bracket.step" fails.
            var extensionList = new string[] { ".SLDASM", ".ASM", ".SLDPRT", ".PRT" };
            return extensionList.Any(x => name.EndsWith(x));
        }

        public static bool ValidateNameLength(string name)
        {
            // With a limit of 1000, a 1001-character file name fails whatever the length of its
            // folder path.
            if (Path.GetFileName(name).Length > MAX_NAME_LENGTH)
                return false;
            else
                return true;
        }
        #endregion //Private methods
    }
}
