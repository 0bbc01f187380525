/*
 * Holds a fixed temp folder name and static delegate slots for document operations. The slots
 * start null and must be assigned before use.
 */
using JallaLin.Model;
using System;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace JallaLin.Helpers
{
    public static class Utils
    {
        public const string MiveNoTempFolder = "EB9DEC3D-E2F8-4EA1-B2A1-AC736C785F71"; //don't modify - it must contain characters that are always filtered out (specifically numbers)

        public delegate SWDocument GetDependenciesDoc(string docFilePath);
        public delegate SWDocument GetDocument();

        public delegate bool SaveAs(string newName);

        public delegate bool Open(string newName);

        /// <summary>
        /// Any code can overwrite these public fields. Calling a slot that was never assigned
        /// throws NullReferenceException.
        /// </summary>
        public static GetDocument GetCurrentDocument;
        public static SaveAs SaveActiveDrawingAsDWG;
        public static Open OpenInSW;
        public static Action SetReadOnlyStateForActiveModel;
        public static Action RestoreStateForModels;
        public static GetDependenciesDoc GetOtherDependenciesDoc;
    }
}
