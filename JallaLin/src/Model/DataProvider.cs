/*
 * Static gateway between the UI and RestService: it holds the current workspace and shared status
 * flags, runs REST calls on pool tasks, and turns exceptions into user messages through ExMessage.
 * Uploads of the current document first put the active model into a read-only state and fetch the
 * document through the Utils delegates on the calling thread. A task then validates the document,
 * builds optional vault metadata and chooses an individual or an assembly upload by document type
 * and dependency count. UploadAsync dispatches the four UploadType cases. Upload failures set
 * ExceptionMsgShown so that the next failing tree load does not show a second error box.
 */
using AlreLix.Log;
using AlreLix.Model;
using AlreLix.REST;
using JallaLin.Helpers;
using SydaZa;
using JallaLin.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace JallaLin.Model
{
    internal class DataProvider
    {
        /// <summary>
        /// Set true after a successful tree load and false after the first failing one; while
        /// false, later tree-load failures are only logged, so a run of failures produces at most
        /// one error box.
        /// </summary>
        public static bool PassedSuccessfully { get; set; } = true;
        /// <summary>
        /// Set true when an upload has already shown its error; the next failing tree load consumes
        /// it by clearing it instead of showing another message.
        /// </summary>
        public static bool ExceptionMsgShown { get; set; } = false;
        public static bool Busy { get; set; }
        public static Workspace CurrentWorkspace { get; set; }
        private static ExMessage exMessage = new ExMessage();
        private static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Passed to getTree. SetgoToServer(false) affects only the next successful tree load,
        /// which resets it to true.
        /// </summary>
        private static bool goToServer = true;
        public static void SetgoToServer(bool goServer)
        {
            goToServer = goServer;
        }
        /// <summary>
        /// Starts the login on a pool task and returns at once; err is assigned null before the
        /// task runs, and the login call's error goes to the local captured by the lambda.
        /// </summary>
        public static Task<LogInStatus> LogIn(out ErrorMessage err)
        {
            err = null;
            ErrorMessage tempErrMsg = err;
            return Task.Factory.StartNew(() => RestService.LogInWithAuth0(false, out tempErrMsg));
        }

        public static void LogOut()
        {
            RestService.LogOut();
        }

        /// <summary>
        /// Synchronous. On any exception it shows the error and returns null, so callers must
        /// handle null as well as an array.
        /// </summary>
        public static Workspace[] GetallWorkspaces()
        {
            try
            {
                return RestService.GetAllWorkspaces();
            }
            catch (Exception e)
            {
                exMessage.ShowError(e);
                return null;
            }
        }

        public delegate bool ArgumentFunc(object value);

        /// <summary>
        /// Returns a task that runs RestService.getUserCode on the thread pool.
        /// </summary>
        public static Task<string> getUserCodeforSignIn()
        {
            try
            {
                return Task.Factory.StartNew(() => RestService.getUserCode());
            }
            catch (Exception e)
            {
                exMessage.ShowError(e);
                return null;
            }


        }

        /// <summary>
        /// The task result is the server check's answer, false when no workspace is selected, and
        /// null after any other exception, which is shown to the user. Cancellation is logged and
        /// rethrown so the task does not complete with a value.
        /// </summary>
        public static Task<bool?> FileExistsAsync(FileNode file)
        {
            return Task<bool?>.Factory.StartNew(() =>
            {
                try
                {
                    if (CurrentWorkspace != null)
                    {
                         int workspaceId = CurrentWorkspace.Id;
                        return  RestService.CheckIfExistsOnServer(workspaceId, file.Id);
                    }
                    return false;

                }
                catch (TaskCanceledException)
                {
                    myLogger.End("TaskCanceled");
                    throw new TaskCanceledException();

                }
                catch (Exception e)
                {
                   
                    exMessage.ShowError(e);
                    return null;
                }
               
            });
        }

        /// <summary>
        /// A pending RestService.WarningMsg is shown on the calling thread before the task starts
        /// and then cleared, so each warning appears once.
        /// </summary>
        public static Task<List<NodeEntity>> GetProjectModelsAsync(CancellationToken token)
        {

            if (!string.IsNullOrEmpty(RestService.WarningMsg))
            {
                MessageBox.Show(RestService.WarningMsg, "SUCCESS", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                RestService.WarningMsg = string.Empty;
            }
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    myLogger.Start($"GetProjectModelsAsync will call getTree for workspace id : {CurrentWorkspace?.Id}");
                    if (CurrentWorkspace != null)
                    {
                         int workspaceId = CurrentWorkspace.Id;
                        // ToList runs inside the task, so the conversion of the whole tree happens
                        // on the worker thread and not in the caller.
                        List<NodeEntity> ret=RestService.getTree(workspaceId, goToServer).ConvertChildrenRecursively().ToList();
                        PassedSuccessfully = true;
                        goToServer = true;
                        myLogger.End("");
                        return ret;
                    }
                   
                    return null;
                }
                catch (TaskCanceledException)
                {
                    myLogger.End("TaskCanceled");
                    throw new TaskCanceledException();
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex.Message);
                    myLogger.End("");
                    // Example: the first failure with PassedSuccessfully true and
                    // ExceptionMsgShown false shows the error and sets PassedSuccessfully false; a
                    // second failure shows nothing. If an upload had just set ExceptionMsgShown,
                    // the first failure clears it instead of showing a box.
                    if (PassedSuccessfully)
                    {
                        if (!ExceptionMsgShown)    {
                            exMessage.ShowError(ex); } else {
                            ExceptionMsgShown = false;
                        }
                        PassedSuccessfully = false;
                    }
                    return null;
                }
            }, token);
        }

        internal static AppVersion GetNewVersion()
        {
            return RestService.GetNewVersion();
        }

        /// <summary>
        /// True only when getDirInfo returns non-null. A null response also shows the
        /// DirectoryNotExist warning. No workspace, or any exception, which is only logged, yields
        /// false.
        /// </summary>
        public static Task<bool> DirectoryExists(long directoryId)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    myLogger.Start($"GetProjectModelsAsync");
                    if (CurrentWorkspace != null)
                    {
                        int workspaceId = CurrentWorkspace.Id;
                        // The cast to int is unchecked, so ids above int.MaxValue are truncated
                        // before the request.
                        var response = RestService.getDirInfo(workspaceId, (int)directoryId);
                        bool ret=response != null;
                        if (!ret)
                            exMessage.ShowWarning(Resources.DirectoryNotExist);
                        myLogger.End("");
                        return ret;

                    }
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex.Message);
                }
                myLogger.End("");
                return false;


            });
        }
        /// <summary>
        /// Depth-first search that returns on the first directory whose DirectoryId matches. Nodes
        /// that are not DirectoryNode are skipped, and their children are not searched.
        /// </summary>
        private static bool FindDirRecursively(List<NodeEntity> list, long directoryId)
        {
            foreach(NodeEntity node in list)
            {
                if (node is DirectoryNode dirNode)
                {
                    if (dirNode.DirectoryId == directoryId)
                        return true;
                    var l=dirNode.Children.ToList();
                    if (FindDirRecursively(l,directoryId))
                        return true;
                }
            }
            return false;
        }
       

        /// <summary>
        /// Does nothing when no workspace is selected or the array is empty. Upload exceptions
        /// fault the task and reach the awaiting caller.
        /// </summary>
        private static Task UploadIndividualFilesAsync(string[] filePaths, ExternalFile extFile, long? directoryId = null)
        {
            return Task.Factory.StartNew(() =>
            {
                if (CurrentWorkspace == null || filePaths.Length == 0)
                    return;

                 int workspaceId = CurrentWorkspace.Id;

                RestService.UploadIndividualFiles(workspaceId, filePaths, extFile, directoryId);


            });
        }

        /// <summary>
        /// Unknown types get a warning. An empty non-virtual assembly gets a warning and stops. A
        /// virtual assembly with at most one dependency uploads MainFile alone; other assemblies
        /// upload every dependency path. Parts upload IndividualPartFullName, and drawings are
        /// exported and uploaded through UploadDWG.
        /// </summary>
        internal static Task UploadCurrentAsync(long? directoryId = null)
        {
            // Both calls run on the calling thread before the task starts; the finally block
            // restores the models even when validation fails or an exception is thrown.
            Utils.SetReadOnlyStateForActiveModel?.Invoke();
            var swDoc = Utils.GetCurrentDocument?.Invoke();

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    myLogger.Start("UploadCurrentAsync");

                    // This if has no braces and governs the whole if/else chain below; when
                    // validation fails nothing is uploaded, and ValidateSwDoc has already shown
                    // any warning.
                    if (ValidateSwDoc(swDoc))

                        if (swDoc.Type == DocumentType.Unknown)
                            exMessage.ShowWarning(Resources.UnsupportedFileExtension);
                        else
                        {
                            if (swDoc.Type == DocumentType.Assembly)
                            {
                                if (swDoc.IsEmptyAssembly && !swDoc.IsVirtual)
                                {
                                    exMessage.ShowWarning(Resources.EmptyAssembly);
                                    return;
                                }
                                // Example: a virtual assembly with one dependency path uploads
                                // only MainFile; with three paths it takes the assembly branch
                                // with three paths and their external files. A non-virtual,
                                // non-empty assembly always takes the assembly branch.
                                if (swDoc.PathsFromDependencies.Count <= 1 && swDoc.IsVirtual)
                                {
                                    // Result blocks the worker thread until the vault lookup ends;
                                    // PrepareExtFile swallows its own errors and yields null
                                    // instead.
                                    var extFile = PrepareExtFile(swDoc).Result;
                                    var filePath = new string[] { swDoc.MainFile };
                                    RestService.UploadIndividualFiles(CurrentWorkspace.Id, filePath, extFile, directoryId);
                                }
                                else
                                {
                                    var extFileList = PrepareExtFileList(swDoc).Result;
                                    RestService.UploadAssemblyFiles(swDoc.RootName, CurrentWorkspace.Id, swDoc.PathsFromDependencies.ToArray(), extFileList, directoryId);
                                }

                            }
                            else if (swDoc.Type == DocumentType.Part)
                            {
                                var extFile = PrepareExtFile(swDoc).Result;
                                var filePath = new string[] { swDoc.IndividualPartFullName };
                                RestService.UploadIndividualFiles(CurrentWorkspace.Id, filePath, extFile, directoryId);
                            }
                            else if (swDoc.Type == DocumentType.Drawing)
                            {
                                var extFile = PrepareExtFile(swDoc).Result;
                                // The drawing path is known only after export, so the upload is
                                // passed to UploadDWG as a callback.
                                Action<string> runMethod = (string newPath) =>
                                {
                                    var filePaths = new string[] { newPath };
                                    RestService.UploadIndividualFiles(CurrentWorkspace.Id, filePaths, extFile, directoryId);
                                };
                                UploadDWG(swDoc, runMethod);

                            }
                        }
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex.Message);
                    myLogger.End("");
                    exMessage.ShowError(ex);
                    // Marks the error as shown so that the next failing tree load does not report
                    // it again.
                    ExceptionMsgShown=true;
                }
                finally
                {
                    Utils.RestoreStateForModels?.Invoke();
                }


            });
        }


        /// <summary>
        /// Returns false silently when there is no document or workspace. Otherwise it warns and
        /// returns false for HasErrors, with the document's own message, or for NeedsSave, and
        /// errors are checked before the save warning.
        /// </summary>
        private static bool ValidateSwDoc(SWDocument swDoc)
        {
            if (swDoc == null || CurrentWorkspace == null)
                return false;
            else if (swDoc.HasErrors)
            {
                exMessage.ShowWarning(swDoc.ErrorMessage);
                return false;
            }
            else if (swDoc.NeedsSave)
            {
                exMessage.ShowWarning(Resources.NeedsSave);
                return false;
            }
            else
                //upload only if the document has no errors or warnings
                return true;
        }
        private static void UploadDWG(SWDocument swDoc, Action<string> runMethod)
        {
            // Example: a drawing named frame, with PDF export on, gives the temp path followed by
            // frame.pdf; GetTempPath ends in a separator, so plain concatenation is enough.
            string ext = RegistryPdmHelper.GetExportPDF() ? ".pdf" : ".dwg";
            string appDirectory = System.IO.Path.GetTempPath();
            var newPath = appDirectory + System.IO.Path.GetFileNameWithoutExtension(swDoc.IndividualPartFullName) + ext;
            myLogger.Start($"UploadDWG extention = {ext}, newPath = {newPath}");

            // res is null when the delegate is not set. In that case, or when the export returns
            // false, the callback is not run and the method returns without touching the temp
            // file.
            var res = Utils.SaveActiveDrawingAsDWG?.Invoke(newPath);
            if (res.HasValue && res.Value && runMethod != null)
            {
                runMethod(newPath);
            }
            else return;
            // The temp file is removed only after the callback has returned.
            try
            {
                myLogger.Start($"UploadDWG");

                if (System.IO.File.Exists(newPath))
                    System.IO.File.Delete(newPath);
            }
            catch (Exception e)
            {
                // Delete errors are only logged, so a finished upload is not reported as failed.
                myLogger.Error(e.Message);
                myLogger.End("");
            }
        }

        /// <summary>
        /// Does nothing when the name is empty, the paths are null or no workspace is selected;
        /// extFileList may be null when PDM functionality is off.
        /// </summary>
        private static Task UploadAssemblyAsync(string assemblyName,
            string[] filePaths,
            List<ExternalFile> extFileList,
            long? directoryId = null)
        {
            return Task.Factory.StartNew(() =>
            {
                if (string.IsNullOrEmpty(assemblyName) || filePaths == null || CurrentWorkspace == null)
                    return;

                RestService.UploadAssemblyFiles(assemblyName, CurrentWorkspace.Id, filePaths, extFileList, directoryId);

            });
        }
        /// <summary>
        /// Builds the document from filePath through GetOtherDependenciesDoc and uploads a new
        /// revision under file.AssetId. At most one dependency path sends filePath alone; more send
        /// all the paths as an assembly revision. There is no read-only or restore step here.
        /// </summary>
        internal static Task UploadRevisionOtherAsync(string filePath, FileNode file)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    myLogger.Start("UploadRevisionOtherAsync");


                    var swDoc = Utils.GetOtherDependenciesDoc?.Invoke(filePath);
                    // This unbraced if covers the whole if/else below it.
                    if (ValidateSwDoc(swDoc))
                        if (swDoc.PathsFromDependencies.Count() <= 1)
                        {
                            var extFile = PrepareExtFile(swDoc).Result;
                            RestService.UploadRevisionIndividualFile(CurrentWorkspace.Id, file.AssetId, filePath, extFile);
                        }
                        else
                        {
                            var assemblyName = swDoc.RootName;
                            var filePaths = swDoc.PathsFromDependencies.ToArray();
                            var extFileList = PrepareExtFileList(swDoc).Result;
                            RestService.UploadAssemblyRevisionFiles(assemblyName, CurrentWorkspace.Id, file.AssetId, filePaths, extFileList);

                        }
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex.Message);
                    myLogger.End("");
                    exMessage.ShowError(ex);
                    ExceptionMsgShown=true;
                }
            });
        }
        /// <summary>
        /// Mirrors UploadCurrentAsync but sends a new revision of file.AssetId instead of a new
        /// file into a directory, with the same read-only state before the task and restore in
        /// finally.
        /// </summary>
        internal static Task UploadRevisionCurrentAsync(FileNode file)
        {
            Utils.SetReadOnlyStateForActiveModel?.Invoke();
            var swDoc = Utils.GetCurrentDocument?.Invoke();
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    myLogger.Start("UploadRevisionCurrentAsync");
                    if (ValidateSwDoc(swDoc))
                    {
                        if (swDoc.Type == DocumentType.Unknown)
                            exMessage.ShowWarning(Resources.UnsupportedFileExtension);
                        else
                        {
                            if (swDoc.Type == DocumentType.Assembly)
                            {
                                if (swDoc.IsEmptyAssembly && !swDoc.IsVirtual)
                                {
                                    exMessage.ShowWarning(Resources.EmptyAssembly);
                                    return;
                                }

                                if (swDoc.PathsFromDependencies.Count <= 1 && swDoc.IsVirtual)
                                {
                                    var extFile = PrepareExtFile(swDoc).Result;
                                    RestService.UploadRevisionIndividualFile(CurrentWorkspace.Id, file.AssetId, swDoc.MainFile, extFile);
                                    // Needed because no else follows; without it the assembly
                                    // revision would also be sent.
                                    return;
                                }

                                var extFileList = PrepareExtFileList(swDoc).Result;
                                RestService.UploadAssemblyRevisionFiles(swDoc.RootName, CurrentWorkspace.Id, file.AssetId, swDoc.PathsFromDependencies.ToArray(), extFileList);
                            }
                            else if (swDoc.Type == DocumentType.Part)
                            {
                                var extFile = PrepareExtFile(swDoc).Result;
                                RestService.UploadRevisionIndividualFile(CurrentWorkspace.Id, file.AssetId, swDoc.IndividualPartFullName, extFile);
                            }
                            else if (swDoc.Type == DocumentType.Drawing)
                            {
                                
                                var extFile = PrepareExtFile(swDoc).Result;
                                Action<string> runMethod = (string newPath) =>
                                {
                                    RestService.UploadRevisionIndividualFile(CurrentWorkspace.Id, file.AssetId, newPath, extFile);
                                };
                                UploadDWG(swDoc, runMethod);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex.Message);
                    myLogger.End("");
                    exMessage.ShowError(ex);
                    ExceptionMsgShown=true;
                }
                finally {
                    Utils.RestoreStateForModels?.Invoke();
                }

            });
        }
        /// <summary>
        /// Calls method with a fresh object and ignores its bool result. It returns true when no
        /// exception is thrown, and false after logging and showing the error.
        /// </summary>
        private bool? ExecuteMethod(ArgumentFunc method)
        {
            try
            {
                myLogger.Start("ExecuteMethod");

                object value = new object();
                method(value);
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.Message);
                myLogger.End("");
                exMessage.ShowError(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses async and await, so exceptions from the upload tasks land in this catch. When the
        /// dialog is cancelled nothing happens.
        /// </summary>
        internal static async Task UploadOtherAsync(IDialogService dialogService, long? directoryId = null)
        {
            try
            {
                myLogger.Start("UploadOtherAsync");


                if (dialogService.OpenFileDialog())
                {
                    var filePath = dialogService.FilePath;

                    var swDoc = Utils.GetOtherDependenciesDoc?.Invoke(filePath);
                    if (ValidateSwDoc(swDoc))
                    {
                        // The single-file upload sends the dialog's filePath, not the document's
                        // dependency path.
                        if (swDoc.PathsFromDependencies.Count() <= 1)
                        {
                            var extFile = await PrepareExtFile(swDoc);
                            await UploadIndividualFilesAsync(new[] { filePath }, extFile, directoryId);
                            return;
                        }

                        var assemblyName = swDoc.RootName;
                        var filePaths = swDoc.PathsFromDependencies.ToArray();
                        var extFileList = await PrepareExtFileList(swDoc);
                        await UploadAssemblyAsync(assemblyName, filePaths, extFileList, directoryId);
                    }
                }
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.Message);
                myLogger.End("");
                exMessage.ShowError(ex);
                ExceptionMsgShown=true;
            }
        }


        /// <summary>
        /// Any exception from the cancel call is discarded, so cancelling never throws into the
        /// caller.
        /// </summary>
        internal static void CancelUpload()
        {
            try
            {
                //cancel current upload operation
                RestService.CancelUpload();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Errors are discarded here as in CancelUpload.
        /// </summary>
        internal static void ResetUplCancellationToken()
        {
            try
            {
                RestService.ResetUplCancellationToken();
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Each case reads only some arguments: Current uses directoryId; Other uses dialogService
        /// and directoryId; RevisionCurrent uses file; RevisionOther uses filePath and file. Other
        /// enum values do nothing.
        /// </summary>
        internal static async Task UploadAsync(UploadType type, FileNode file = null, string filePath = null, IDialogService dialogService = null, long? directoryId = null)
        {
            switch (type)
            {
                case UploadType.Current:
                    await UploadCurrentAsync(directoryId);
                    break;
                case UploadType.Other:
                    await UploadOtherAsync(dialogService,directoryId);
                    break;
                case UploadType.RevisionCurrent:
                    await UploadRevisionCurrentAsync(file);
                    break;
                case UploadType.RevisionOther:
                    await UploadRevisionOtherAsync(filePath, file);
                    break;
            }
        }
        //Prepare PdmInfo for uploading - only if UsePDM
        private static async Task<ExternalFile> PrepareExtFile(SWDocument swDoc)
        {
            // Returns null when PDM functionality is off or when the vault lookup throws, so
            // uploads must accept a null ExternalFile.
            if (!RegistryPdmHelper.UsePdmFunctionality())
                return null;
            ExternalFile extFile = null;
            try
            {
                extFile = await swDoc.MainFile.GetVaultElement().ToExternalFile();
            }
            catch (Exception) { }
            return extFile;
        }
        /// <summary>
        /// Looks up one entry per dependency path, in order and one at a time. If a lookup throws,
        /// the list so far is returned: with three paths and a failure on the second, one entry
        /// comes back.
        /// </summary>
        private static async Task<List<ExternalFile>> PrepareExtFileList(SWDocument swDoc)
        {
            if (!RegistryPdmHelper.UsePdmFunctionality())
                return null;
            List<ExternalFile> extFileList = null;
            try
            {
                extFileList = new List<ExternalFile>();
                foreach (string path in swDoc.PathsFromDependencies)
                    extFileList.Add(await path.GetVaultElement().ToExternalFile());
            }
            catch (Exception) { }
            return extFileList;
        }
    }
}
