/*
 * Resolves file paths inside a PDM vault into VaultElement records. GetVaultElementCollection
 * lazily yields GetVaultElement for each path. That method opens a fresh vault object, logs in
 * automatically when needed, and looks up the file and its folder. It then fills in vault, version
 * and revision data, and finally history details through SetInfo. Helper failures become empty
 * values or an error message on the element, while a failure in the main lookup yields null.
 */
using System;
using System.Reflection;
using AlreLix.Log;
using AlreLix.REST;
using SydaZa.Model;
using EdmLib;
using System.Collections.Generic;

namespace SydaZa
{
    public static class FileInfo
    {
        /// <summary>
        /// Shared logger keyed on the declaring type, used by GetRevisions and GetVaultElement.
        /// </summary>
        public static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        //=======================
        public static IEnumerable<VaultElement> GetVaultElementCollection(string[] paths)
        {
            foreach (var path in paths)
            {
                yield return GetVaultElement(path);
            }
        }
        //=====================
        private static string GetVaultName(IEdmVault8 vault, string path)
        {
            try
            {
                return vault.GetVaultNameFromPath(path);
            }
            catch (Exception)
            {
                return "";
            }
        }
        //========================
        private static string GetVaultID(IEdmVault8 vault)
        {
            try
            {
                Array arrVaultViews = null;
                vault.GetVaultViews(out arrVaultViews, false);

                foreach (EdmViewInfo VaultView in arrVaultViews)
                {
                    if (vault.Name == VaultView.mbsVaultName)
                    {
                        return VaultView.mbsVaultID;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }
        //==========================
        private static List<string> GetRevisions(IEdmFile12 aFile, int version)
        {
            var revisions = new List<string>();
            try
            {
                var enumeratorVersions = (IEdmEnumeratorVersion5)aFile;
                var vaultVersion = enumeratorVersions.GetVersion(version);
                var revPosition = vaultVersion.GetFirstRevisionPosition();
                if (!revPosition.IsNull)
                {
                    IEdmRevision5 revision;
                    while (!revPosition.IsNull)
                    {
                        revision = vaultVersion.GetNextRevision(revPosition);
                        revisions.Add(revision.Name);
                    }
                }
            }
            catch
            {
            }

            // Each collected name is passed to myLogger.Start after the walk finishes.
            for (var index = 0; index < revisions.Count; index++)
            {
                myLogger.Start($"getting revisions from the vaultElement: {revisions[index]}");
            }

            return revisions;
        }
        //========================
        private static IEdmVault8 GetVault()
        {
            IEdmVault5 vault5 = new EdmVault5Class();
            return (IEdmVault8)vault5;
        }
        //==============================
        private static void SetInfo(VaultElement element, IEdmFile12 aFile, IEdmVault8 vault)
        {
            try
            {
                IEdmHistory history = (IEdmHistory)vault.CreateUtility((EdmUtility)17);
                history.AddFile(aFile.ID);
                Array arrItems = null;
                history.GetHistory(ref arrItems, 64);
                EdmHistoryItem item = (EdmHistoryItem)arrItems.GetValue(0);
                // The history date is treated as local time and converted to UTC, then written on
                // a 24-hour clock with six fractional second digits.
                var fileTime = DateTime.SpecifyKind(item.moDate, DateTimeKind.Local);
                element.FileDateTime = fileTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.ffffff");
                element.UserName = item.mbsUserName;
                element.FileShortName = item.mbsItemName;
                element.FolderID = item.mlFolderID;
                element.LocalVersion = item.mlVersion;
            }
            catch (Exception ex)
            {
                element.SetErrorMsg(ex.Message);
            }
        }
        //============================
        public static VaultElement GetVaultElement(this string path)
        {
            var vaultDataModel = new VaultElement();
            try
            {
                var vault = GetVault();
                var vaultFromPath = GetVaultName(vault, path);
                vaultDataModel.VaultName = vaultFromPath;

                // Login happens only when needed, using the vault name resolved from the path.
                if (!vault.IsLoggedIn)
                {
                    vault.LoginAuto(vaultFromPath, 0);
                }

                vaultDataModel.VaultID = GetVaultID(vault);
                IEdmFolder5 folder;
                // The folder returned here feeds the local version lookup below.
                IEdmFile12 file = (IEdmFile12)vault.GetFileFromPath(path, out folder);
                vaultDataModel.FileFullName = path;
                object folderId = folder.ID;
                int currentVersion = file.GetLocalVersionNo(ref folderId);
                // A missing local copy is recorded as an error, but the lookup continues and reads
                // revisions for this version number anyway.
                if (currentVersion < 1)
                {
                    vaultDataModel.SetErrorMsg($"A local copy of {file.Name} does not exist.");
                }

                myLogger.Start($"getting current version from the vaultElement {currentVersion}");
                vaultDataModel.FileID = file.ID;
                vaultDataModel.Revisions = GetRevisions(file, currentVersion);

                myLogger.Start($"getting current revision from the vaultElement {vaultDataModel.Revisions.Count}");

                vaultDataModel.CurrentRevision = file.CurrentRevision;

                myLogger.Start($"getting current revision from the vaultElement {vaultDataModel.CurrentRevision}");
                vaultDataModel.VaultRootFolder = vault.RootFolderPath;
                // History details are added last, and SetInfo records its own failures on the
                // element.
                SetInfo(vaultDataModel, file, vault);
            }
            catch (Exception ex)
            {
                // The error is stored on an element that is then discarded, so callers only see
                // null.
                vaultDataModel.SetErrorMsg(ex.Message);
                return null;
            }

            return vaultDataModel;
        }
    }
}
