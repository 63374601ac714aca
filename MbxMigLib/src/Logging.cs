/*
 * Logging appends timestamped, formatted lines to one log file and keeps only the result kinds
 * that the level chosen at construction allows. The constructor opens or creates the file, writes
 * a header if the file is empty and sets the writeable flag only on success. A failed open
 * therefore makes every Log and Close call do nothing. Close must be called to flush the buffered
 * writer.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public class Logging
    {
        private FileStream fileStream;

        private StreamWriter strmWriter;

        public enum actType 
        {
            SystemOps, DatabaseOps, LicensingOps
        }

        public enum resType 
        {
            Error, Success, Exception, Information
        }

        public enum logType 
        {
            Error, Success, Complete, Exception
        }

        /// <summary>
        /// Becomes true only after the writer is set up, and false again after Close; it gates
        /// every write.
        /// </summary>
        private bool isFileWriteable;

        private logType loggingType;

        [MethodImpl(MethodImplOptions.NoInlining)]

        public Logging(string logFilePath, logType logType)
        {
            // Any exception while opening, such as a bad path or denied access, is swallowed and
            // leaves the flag false.
            try
            {
                if (File.Exists(logFilePath))
                {
                    fileStream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    fileStream = new FileStream(logFilePath, FileMode.CreateNew, FileAccess.Write);
                }

                if (fileStream != null)
                    if (fileStream.CanWrite)
                    {
                        strmWriter = new StreamWriter(fileStream);

                        // Checked for appended files too, so an existing but empty file also gets
                        // the header.
                        if ((fileStream.Length == 0))
                        {
                            strmWriter.WriteLine(MbxMigLib.Strings.logHeader);
                        }

                        loggingType = logType;
                        isFileWriteable = true;
                    }
            }

            catch
            {
                isFileWriteable = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public void Log(actType act, string opr, string obj, resType res)
        {
            string resStr = default;

            if ((isFileWriteable == true))
            {
                // Any actType other than DatabaseOps or LicensingOps is labelled as a system
                // operation.
                resStr = MbxMigLib.Strings.logSysOpr;

                if (act == actType.DatabaseOps)
                {
                    resStr = MbxMigLib.Strings.logDbOpr;
                }
                else if (act == actType.LicensingOps)
                {
                    resStr = MbxMigLib.Strings.logLicOpr;
                }

                // The Error and Exception levels write only Error or Exception results, Success
                // writes only Success or Information, and Complete writes all four. For example,
                // at level Error a Success result passes neither test and nothing is written.
                if (((loggingType == Logging.logType.Error) | (loggingType == Logging.logType.Exception) | (loggingType == Logging.logType.Complete)))
                {
                    if ((res == resType.Error) | (res == resType.Exception))
                    {
                        // The format gets the timestamp, activity label, operation, object and a
                        // result word; the return skips the second block, which a failing result
                        // could not match anyway.
                        strmWriter.WriteLine(MbxMigLib.Strings.logResult, DateTime.Now.ToString(MbxMigLib.Strings.logDateFrmt), resStr, opr, obj, res == resType.Error ? MbxMigLib.Strings.logError : MbxMigLib.Strings.logException);
                        return;
                    }
                }

                if (((loggingType == Logging.logType.Success) | (loggingType == Logging.logType.Complete)))
                {
                    if ((res == resType.Success) | (res == resType.Information))
                    {
                        strmWriter.WriteLine(MbxMigLib.Strings.logResult, DateTime.Now.ToString(MbxMigLib.Strings.logDateFrmt), resStr, opr, obj, res == resType.Success ? MbxMigLib.Strings.logSuccess : MbxMigLib.Strings.logInformation);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public void Log(actType act, string opr, string obj, resType res, string reason)
        {
            string resStr = default;

            if ((isFileWriteable == true))
            {
                resStr = MbxMigLib.Strings.logSysOpr;

                if (act == actType.DatabaseOps)
                {
                    resStr = MbxMigLib.Strings.logDbOpr;
                }
                else if (act == actType.LicensingOps)
                {
                    resStr = MbxMigLib.Strings.logLicOpr;
                }

                if (((loggingType == Logging.logType.Error) | (loggingType == Logging.logType.Exception) | (loggingType == Logging.logType.Complete)))
                {
                    if ((res == resType.Error) | (res == resType.Exception))
                    {
                        strmWriter.WriteLine(MbxMigLib.Strings.logResultExt, DateTime.Now.ToString(MbxMigLib.Strings.logDateFrmt), resStr, opr, obj, res == resType.Error ? MbxMigLib.Strings.logError : MbxMigLib.Strings.logException, reason);
                        return;
                    }
                }

                if (((loggingType == Logging.logType.Success) | (loggingType == Logging.logType.Complete)))
                {
                    if ((res == resType.Success) | (res == resType.Information))
                    {
                        strmWriter.WriteLine(MbxMigLib.Strings.logResultExt, DateTime.Now.ToString(MbxMigLib.Strings.logDateFrmt), resStr, opr, obj, res == resType.Success ? MbxMigLib.Strings.logSuccess : MbxMigLib.Strings.logInformation, reason);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            // Closes the writer before the stream so buffered text is flushed; clearing the flag
            // makes a second Close or later Log calls do nothing.
            if (isFileWriteable == true)
            {
                strmWriter.Close();
                fileStream.Close();
                isFileWriteable = false;
            }
        }
    }
}
