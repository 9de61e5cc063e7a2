/*
 * Stores the app's local data as files under the local application data folder and keeps a text
 * log that is rotated by size. One lazily created instance, built under padlock, makes the log and
 * zip folders and moves an oversized current log to the previous-log file; after that, each log
 * call appends one formatted line to the current file under writeLock. Objects such as settings,
 * contacts, call logs, speed dials, tokens and credentials are turned into JSON with Newtonsoft
 * and written whole to a fixed file name. Each loader returns null, or a default, when its file is
 * missing or empty, so saving null and then loading gives null. Voice-mail audio and message media
 * are written as raw bytes, and the log folder can be zipped on request.
 */
using Android;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using ICSharpCode.SharpZipLib.Zip;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.QrCode.Internal;
using Plugin.CurrentActivity;
using System.Net.Http;
using Newtonsoft.Json;
using LinphoneXamarin.components;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Singleton: the constructor is private, so Instance is the only way to get an object, and the
    /// folder setup and log rotation in the constructor run once per process.
    /// </summary>
    public sealed class MyFileSystem
    {
        /// <summary>
        /// Stays null until the first read of Instance, which both creates and stores the object
        /// under padlock.
        /// </summary>
        private static MyFileSystem instance = null;
        private static readonly object padlock = new object();
        // Held while the log folder is zipped (CompressATouchLogs)
        private object fileLock = new object();
        // One log writer at a time
        private object writeLock = new object();

        /// <summary>
        /// Compared with the character count of the current log text, not its size in bytes; a log
        /// of 5,000,000 or more characters is rotated when the instance is created.
        /// </summary>
        private static long MAX_LOG_SIZE = 5000000;

        public readonly String LATEST_ANX_FILE_NAME = "anxTouch.log";
        private readonly String PREVIOUS_ANX_FILE_NAME = "anxTouch_prev.log";
        public readonly String ZIP_ANX_FILE_NAME = "anxTouch.zip";
        /// <summary>
        /// Holds the current and previous log files; CompressATouchLogs zips this whole folder, so
        /// any other file placed here also ends up in the archive.
        /// </summary>
        public readonly String ANX_LOG_PATH = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FenlerenTouchLogs");
        /// <summary>
        /// The archive is written outside ANX_LOG_PATH, so the zip step never reads its own output.
        /// </summary>
        public readonly String ANX_ZIP_PATH = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FenlerenTouchZip");
        /// <summary>
        /// The local data root itself rather than a subfolder; most of the data files below are
        /// written directly into it.
        /// </summary>
        public readonly String LOGS_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// Credentials for the TR87 state go in this file, and every other state uses the Fenleren
        /// file below.
        /// </summary>
        private readonly string LOGIN_CARDENTIAL_TR87 = "LoginCardentialTr87.txt";
        private readonly string LOGIN_CARDENTIAL_FENLEREN = "LoginCardentialFenleren.txt";

        /// <summary>
        /// Runs once, inside Instance's lock. Both folders exist before the log is checked and
        /// before the first line is written.
        /// </summary>
        private MyFileSystem()
        {
            setDirectory(ANX_LOG_PATH);
            setDirectory(ANX_ZIP_PATH);
            handleAnxTouchLogFile();
        }

        /// <summary>
        /// The lock is taken on every read, not only the first, so two threads arriving together
        /// cannot both construct the object and rotate the log twice.
        /// </summary>
        public static MyFileSystem Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MyFileSystem();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The level methods pass a fixed upper-case tag. Only the error and fatal methods carry
        /// exception text, which is appended directly after the message.
        /// </summary>
        public void writeDebug(string message, string threadName)
        {
            writeLog("DEBUG", threadName, message, null);
        }

        public void writeInfo(string message, string threadName)
        {
            writeLog("INFO", threadName, message, null);
        }

        public void writeWarning(string message, string threadName)
        {
            writeLog("WARN", threadName, message, null);
        }

        public void writeError(string message, string exception, string threadName)
        {
            writeLog("ERROR", threadName, message, exception);
        }

        public void writeFatal(string message, string exception, string threadName)
        {
            writeLog("FATAL", threadName, message, exception);
        }

        /// <summary>
        /// Maps a level given as text, ignoring case, to one of the fixed levels: "err" and "error"
        /// give ERROR, "warn" and "warning" give WARN. Null and unknown text fall to DEBUG. For
        /// example, "Warning" becomes "warning" and is written as WARN. This path never passes
        /// exception text.
        /// </summary>
        public void writeLog(string logLevel, string threadName, string message)
        {
            // A null level makes ?.ToLower() return null, which matches no case and so lands in
            // the default branch.
            switch (logLevel?.ToLower())
            {
                case "fatal":
                    writeFatal(message, null, threadName);
                    break;
                case "error":
                case "err":
                    writeError(message, null, threadName);
                    break;
                case "warning":
                case "warn":
                    writeWarning(message, threadName);
                    break;
                case "info":
                    writeInfo(message, threadName);
                    break;
                default:
                    //DEBUG IS DEFAULT
                    writeDebug(message, threadName);
                    break;
            }
        }


        /// <summary>
        /// This four-argument overload carries the exception text. It only forwards to doWriteLog,
        /// so all levels share one format and one lock.
        /// </summary>
        private void writeLog(string logLevel, string threadName, string message, string exception)
        {
            doWriteLog(logLevel, threadName, message, exception);
        }

        /// <summary>
        /// Builds one line and writes it to the current log file. Any failure is printed to the
        /// console and dropped, so logging never throws to its caller.
        /// </summary>
        private void doWriteLog(string logLevel, string threadName, string message, string exception)
        {
            try
            {
                string filePath = System.IO.Path.Combine(ANX_LOG_PATH, LATEST_ANX_FILE_NAME);
                // Traced: writeError("lost", "Ex", "Main") gives "ERROR | <local time to the
                // millisecond> | Main |  |  | lostEx". The two empty fields stay empty, and the
                // exception text follows the message with no separator.
                string logMsg = logLevel.ToUpper() + " | " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") +
                    " | " + threadName + " |  |  | " + message + (exception != null ? exception : String.Empty);

                // Writes take writeLock, so two threads never open the file at once. Only zipping
                // holds fileLock, so a line can still be appended while CompressATouchLogs is
                // reading the folder.
                lock (writeLock)
                {
                    if (File.Exists(filePath))
                    {
                        // Each entry ends with "\n\r", a line feed followed by a carriage return,
                        // not the usual CRLF order.
                        File.AppendAllText(filePath, logMsg + "\n\r");
                    }
                    else
                    {
                        File.WriteAllText(filePath, logMsg + "\n\r");
                    }
                }
            }
            catch (Exception e)
            {
                // The log folder missing, the file being locked, or any other IO error ends up
                // here, and the line is lost.
                Console.WriteLine("trace:" + e);
            }
        }

        /// <summary>
        /// Reads only the current log, not the rotated previous file. Returns null before the first
        /// line has been written.
        /// </summary>
        public string readLog()
        {
            string filePath = System.IO.Path.Combine(ANX_LOG_PATH, LATEST_ANX_FILE_NAME);
            if (File.Exists(filePath))
            {
                return File.ReadAllText(filePath);
            }
            return null;
        }

        /// <summary>
        /// Returns the path only when the file exists, so a null result also tells the caller that
        /// no init file has been saved.
        /// </summary>
        public String getInitFilePath()
        {
            string initFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "initfile");
            if (!File.Exists(initFile))
            {
                return null;
            }
            return initFile;
        }

        /// <summary>
        /// Replaces the whole file with the given text each time; getInitFilePath returns this same
        /// path.
        /// </summary>
        public void saveInitFile(String ep)
        {
            string initFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "initfile");
            File.WriteAllText(initFile, ep);
        }

        /// <summary>
        /// The endpoint text is stored as-is in the "endPoint" file. loadEP returns it unchanged,
        /// or null when the file is missing.
        /// </summary>
        public void saveEP(String ep)
        {
            string epFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "endPoint");
            File.WriteAllText(epFile, ep);
        }

        public String loadEP()
        {
            string epFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "endPoint");
            if (!File.Exists(epFile))
            {
                return null;
            }
            return File.ReadAllText(epFile);
        }

        /// <summary>
        /// Stored as bool.ToString text, so the file holds "True" or "False".
        /// </summary>
        public void saveIsCollaborateAllowed(bool isCollaborateAllowed)
        {
            Console.WriteLine(String.Format("saveCollaborateAllowed: {0}", isCollaborateAllowed));
            string isCollaborateAllowedFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "isCollaborateAllowed");
            File.WriteAllText(isCollaborateAllowedFile, isCollaborateAllowed.ToString());
        }

        public bool loadIsCollaborateAllowed()
        {
            string collaborateAllowedFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "isCollaborateAllowed");
            if (!File.Exists(collaborateAllowedFile))
            {
                return false;
            }
            var value = File.ReadAllText(collaborateAllowedFile);
            // A failed parse leaves outputValue false, so unreadable content reads the same as a
            // missing file.
            Boolean.TryParse(value, out bool outputValue);
            Console.WriteLine(String.Format("loadIsCollaborateAllowed: {0}", outputValue));
            return outputValue;
        }

        public void saveVMID(String id)
        {
            Console.WriteLine("trace595: saveVMID() " + id);
            string VMIdFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "VMId");
            File.WriteAllText(VMIdFile, id);
        }

        /// <summary>
        /// Any exception while reading is turned into null, the same result as a missing file.
        /// </summary>
        public String loadVMID()
        {
            try
            {
                string VMIdFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "VMId");
                if (!File.Exists(VMIdFile))
                {
                    return null;
                }
                return File.ReadAllText(VMIdFile);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the counter as decimal text, overwriting the previous value.
        /// </summary>
        public void saveVMCounter(int counter)
        {
            Console.WriteLine("trace595: saveVMCounter() " + counter);
            string VMCounterFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "VMCounter");
            File.WriteAllText(VMCounterFile, counter.ToString());
        }

        /// <summary>
        /// A missing file reads as 0. Text that is not an integer makes int.Parse throw to the
        /// caller, since there is no catch here.
        /// </summary>
        public int loadVMCounter()
        {
            string VMCounterFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "VMCounter");
            if (!File.Exists(VMCounterFile))
            {
                return 0;
            }
            return int.Parse(File.ReadAllText(VMCounterFile));
        }

        /// <summary>
        /// Null tokens write an empty file, which loadNotificationTokens reads back as null. Errors
        /// are logged at debug level and are not thrown.
        /// </summary>
        public void saveNotificationTokens(NotificationTokens tokens)
        {
            try
            {
                string tokensJson = "";
                if (tokens != null)
                {
                    tokensJson = objToJson(tokens);
                }
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "notificationTokens");
                File.WriteAllText(filePath, tokensJson);
            }
            catch (Exception e)
            {
                writeDebug(e.ToString(), "FileSystem");
            }
        }

        /// <summary>
        /// Malformed JSON, or any read error, is logged at debug level and returns null, just like
        /// a missing or empty file.
        /// </summary>
        public NotificationTokens loadNotificationTokens()
        {
            try
            {
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "notificationTokens");
                if (!File.Exists(filePath))
                {
                    return null;
                }
                var settingsData = File.ReadAllText(filePath);
                if (settingsData != null && settingsData != "")
                {
                    return jsonToObj<NotificationTokens>(settingsData);
                }
                return null;
            }
            catch (Exception e)
            {
                writeDebug(e.ToString(), "FileSystem");
                return null;
            }
        }

        /// <summary>
        /// The whole settings object goes to "my_settings" as JSON. Then lang, as its ToString
        /// text, and isMessageSound are copied into the Android default shared preferences. Apply
        /// commits those preference changes in the background.
        /// </summary>
        public void saveSettings(MySettings settings)
        {
            string settingJson = "";
            if (settings != null)
            {
                settingJson = objToJson(settings);
            }
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_settings");
            File.WriteAllText(filePath, settingJson);

            ISharedPreferences pref = PreferenceManager.GetDefaultSharedPreferences(CrossCurrentActivity.Current.AppContext);
            ISharedPreferencesEditor editor = pref.Edit();
            editor.PutString("lang", settings.lang.ToString());
            editor.PutBoolean("isMessageSound", settings.isMessageSound);
            editor.Apply();
        }

        /// <summary>
        /// Every failure, including malformed JSON, returns null without logging, so callers cannot
        /// tell a corrupt file from a missing one.
        /// </summary>
        public MySettings loadSettings()
        {
            try
            {
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_settings");
                if (!File.Exists(filePath))
                {
                    return null;
                }
                var settingsData = File.ReadAllText(filePath);
                if (settingsData != null && settingsData != "")
                {
                    return jsonToObj<MySettings>(settingsData);
                }
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// A null list writes an empty file, which loadCallLogs reads back as null.
        /// </summary>
        public void saveCallLogs(List<BaseContact> callLogs)
        {
            string callLogsJson = "";
            if (callLogs != null)
            {
                callLogsJson = objToJson(callLogs);
            }
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_calllogs");
            File.WriteAllText(filePath, callLogsJson);
        }

        /// <summary>
        /// There is no try block here, so malformed JSON makes JsonConvert throw to the caller. An
        /// empty file returns null.
        /// </summary>
        public List<BaseContact> loadCallLogs()
        {
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_calllogs");
            if (!File.Exists(filePath))
            {
                return null;
            }
            var callLogsData = File.ReadAllText(filePath);
            if (callLogsData != null && callLogsData != "")
            {
                return jsonToObj<List<BaseContact>>(callLogsData);
            }
            return null;
        }

        /// <summary>
        /// Uses the same pattern as call logs: a null list becomes an empty file, which reads back
        /// as null.
        /// </summary>
        public void saveSpeedials(List<SpeedDial> speedDials)
        {
            string speedDialsJson = "";
            if (speedDials != null)
            {
                speedDialsJson = objToJson(speedDials);
            }
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_speedDials");
            File.WriteAllText(filePath, speedDialsJson);
        }

        /// <summary>
        /// As with loadCallLogs, malformed JSON throws to the caller, while a missing or empty file
        /// gives null.
        /// </summary>
        public List<SpeedDial> loadSpeedials()
        {
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_speedDials");
            if (!File.Exists(filePath))
            {
                return null;
            }
            var speedDialsData = File.ReadAllText(filePath);
            if (speedDialsData != null && speedDialsData != "")
            {
                return jsonToObj<List<SpeedDial>>(speedDialsData);
            }
            return null;
        }

        /// <summary>
        /// Overwrites "my_contacts" with the full list each time; no merge is done with the
        /// contacts already stored.
        /// </summary>
        public void saveContacts(List<BaseContact> contacts)
        {
            string contactsJson = "";
            string filePath = "";
            if (contacts != null)
            {
                contactsJson = objToJson(contacts);
            }
            filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_contacts");
            File.WriteAllText(filePath, contactsJson);
        }

        /// <summary>
        /// Errors are logged at debug level and return null, so a corrupt contacts file looks the
        /// same as having no contacts stored.
        /// </summary>
        public List<BaseContact> loadContacts()
        {
            try
            {
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_contacts");
                if (!File.Exists(filePath))
                {
                    return null;
                }
                var contactsData = File.ReadAllText(filePath);
                if (contactsData != null && contactsData != "")
                {
                    return jsonToObj<List<BaseContact>>(contactsData);
                }
                return null;
            }
            catch (Exception e)
            {
                writeDebug("error: " + e, "FileSystem");
                return null;
            }
        }

        /// <summary>
        /// Stored as a JSON object of string keys to string values. The loader reads the same file
        /// name, spelled the same way.
        /// </summary>
        public void saveExternalContacts(Dictionary<string, string> extContacts)
        {
            string extContactsJson = "";
            string filePath = "";
            if (extContacts != null)
            {
                extContactsJson = objToJson(extContacts);
            }
            filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "extenal_Contacts");
            File.WriteAllText(filePath, extContactsJson);
        }

        /// <summary>
        /// A missing file, an empty file and malformed JSON all return null; only the malformed
        /// case is logged.
        /// </summary>
        public Dictionary<string, string> loadExternalContacts()
        {
            try
            {
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "extenal_Contacts");
                if (!File.Exists(filePath))
                {
                    return null;
                }
                var contactsData = File.ReadAllText(filePath);
                if (contactsData != null && contactsData != "")
                {
                    return jsonToObj<Dictionary<string, string>>(contactsData);
                }
                return null;
            }
            catch (Exception e)
            {
                writeDebug("error: " + e, "FileSystem");
                return null;
            }
        }

        /// <summary>
        /// Writes the user's own contact, not the contact list. Write errors are logged at debug
        /// level and are not thrown.
        /// </summary>
        public void saveMyContact(BaseContact contact)
        {
            try
            {
                string contactJson = "";
                if (contact != null)
                {
                    contactJson = objToJson(contact);
                }
                string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_contact");
                File.WriteAllText(filePath, contactJson);
            }
            catch (Exception e)
            {
                writeDebug("error: " + e, "FileSystem");
            }
        }

        /// <summary>
        /// There is no try block, so malformed JSON throws to the caller.
        /// </summary>
        public BaseContact loadMyContact()
        {
            string filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "my_contact");
            if (!File.Exists(filePath))
            {
                return null;
            }
            var contactData = File.ReadAllText(filePath);
            if (contactData != null && contactData != "")
            {
                return jsonToObj<BaseContact>(contactData);
            }
            return null;
        }

        /// <summary>
        /// Each credential state has its own file: TR87 goes to one, and every other state shares
        /// the Fenleren file.
        /// </summary>
        public void saveLoginCardential(LoginInfo loginInfo, CardentialState cardentialState)
        {
            string loginInfoJson = "";
            if (loginInfo != null)
            {
                loginInfoJson = objToJson(loginInfo);
            }
            string loginCardentialFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                (cardentialState == CardentialState.TR87 ? LOGIN_CARDENTIAL_TR87 : LOGIN_CARDENTIAL_FENLEREN));
            File.WriteAllText(loginCardentialFile, loginInfoJson);
        }

        /// <summary>
        /// Must be called with the same state used when saving. Any state other than TR87 reads the
        /// Fenleren file. Read or parse errors are logged and return null.
        /// </summary>
        public LoginInfo loadLoginCardential(CardentialState cardentialState)
        {
            try
            {
                string loginCardentialFile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                (cardentialState == CardentialState.TR87 ? LOGIN_CARDENTIAL_TR87 : LOGIN_CARDENTIAL_FENLEREN));
                if (!File.Exists(loginCardentialFile))
                {
                    return null;
                }
                var loginInfoData = File.ReadAllText(loginCardentialFile);
                if (loginInfoData != null && loginInfoData != "")
                {
                    return jsonToObj<LoginInfo>(loginInfoData);
                }
                return null;
            }
            catch (Exception e)
            {
                writeDebug("" + e, "File_System");
                return null;
            }
        }

        /// <summary>
        /// Each user's image is the file "&lt;userName&gt;.txt" in the local data root. Names with
        /// no file are skipped.
        /// </summary>
        public void deleteUserIdImage(List<String> userNames)
        {
            string fileName = "";
            string localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            foreach (String userName in userNames)
            {
                fileName = System.IO.Path.Combine(localPath, userName + ".txt");
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// The text is stored as given; loadUserIdImage expects it to be base64.
        /// </summary>
        public void saveUserIdImage(String userName, String imgContent)
        {
            string localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            //if content image in local file is exist, delete this file for update
            string imgPath = System.IO.Path.Combine(localPath, userName + ".txt");
            if (File.Exists(imgPath))
            {
                File.Delete(imgPath);
            }
            File.WriteAllText(imgPath, imgContent);
        }
        /// <summary>
        /// Returns null for a missing or empty file; otherwise returns a source that decodes the
        /// stored base64 text.
        /// </summary>
        public ImageSource loadUserIdImage(String userName)
        {
            string localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string imgPath = System.IO.Path.Combine(localPath, userName + ".txt");
            if (!File.Exists(imgPath))
            {
                return null;
            }
            var photoContent = File.ReadAllText(imgPath);
            if (photoContent != null && photoContent != "")
            {
                // Decoding runs inside the stream factory, so content that is not valid base64
                // throws when the image is loaded, not during this call.
                return ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(photoContent)));
            }
            return null;
        }

        public void saveAudioVmMessage(string vmID, string vmAudioContent)
        {
            Console.WriteLine("trace444: saveAudioVmMessage(): " + vmID);
            // The cleanup runs before the new file is written, so the message being saved is never
            // removed by it. Example: with 16 .wav files present, all are deleted, then this one
            // is written, leaving 1.
            clearRedundancyAudioVmMessages();

            String localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            //if content audio in local file is exist, delete this file for update
            string filePath = System.IO.Path.Combine(localPath, "VMAudio" + vmID + ".wav");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // The audio arrives as base64 text and is stored as raw bytes under
            // "VMAudio<vmID>.wav".
            File.WriteAllBytes(filePath, System.Convert.FromBase64String(vmAudioContent));
        }

        /// <summary>
        /// Builds the same path saveAudioVmMessage writes to and returns it whether or not the file
        /// exists.
        /// </summary>
        public String getAudioVmMessageFilePath(string vmID)
        {
            Console.WriteLine("trace444: saveAudioVmMessage(): " + vmID);
            String localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            return System.IO.Path.Combine(localPath, "VMAudio" + vmID + ".wav");
        }

        /// <summary>
        /// Limits how much audio piles up in the local data root by clearing it all at once rather
        /// than trimming the oldest files.
        /// </summary>
        private void clearRedundancyAudioVmMessages()
        {
            Console.WriteLine("trace444: clearRedundancyAudioVmMessages");
            String localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string[] files = Directory.GetFiles(localPath, "*.wav");
            Console.WriteLine(String.Format("trace444: numbers of saves vmmessages: {0}", files.Length));
            // With 15 or fewer files nothing is deleted. With more, every .wav file in the local
            // data root is removed, including any not named VMAudio.
            if (files.Length > 15)
            {
                foreach (String file in files)
                {
                    Console.WriteLine("trace444: deleteAudioVmMessage(): " + file);
                    File.Delete(file);
                }
                // The recount is used only for the console message.
                files = Directory.GetFiles(localPath, "*.wav");
                Console.WriteLine(String.Format("trace444: numbers of saves vmmessages: {0}", files.Length));
            }
        }

        /// <summary>
        /// Deleting a message that has no file does nothing.
        /// </summary>
        public void deleteAudioVmMessage(string vmID)
        {
            Console.WriteLine("trace444: deleteAudioVmMessage(): " + vmID);
            String localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // delete the voice-mail audio file if it exists
            string filePath = System.IO.Path.Combine(localPath, "VMAudio" + vmID + ".wav");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// The whole file is read into memory, so the returned stream does not keep the file open;
        /// the caller owns and disposes it.
        /// </summary>
        public Stream loadAudioVmMessage(string vmID)
        {
            Console.WriteLine("trace444: loadAudioVmMessage(): " + vmID);
            String localPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string filePath = System.IO.Path.Combine(localPath, "VMAudio" + vmID + ".wav");
            if (!File.Exists(filePath))
            {
                return null;
            }

            return new MemoryStream(File.ReadAllBytes(filePath));
        }

        public void saveMessageMedia(string fileName, byte[] data)
        {
            Console.WriteLine("trace444: saveMessageMedia(): " + fileName);
            String cachePath = Xamarin.Essentials.FileSystem.CacheDirectory;
            //if content media in local file is exist, delete this file for update
            string filePath = combineInsideFolder(cachePath, fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            File.WriteAllBytes(filePath, data);
        }

        /// <summary>
        /// The same path check as saveMessageMedia applies, so a name rejected when saving is also
        /// rejected here.
        /// </summary>
        public String getMessageMediaFilePath(string fileName)
        {
            String cachePath = Xamarin.Essentials.FileSystem.CacheDirectory;
            return combineInsideFolder(cachePath, fileName);
        }

        /// <summary>
        /// Returns the full path of fileName inside folder, or throws ArgumentException when the
        /// resolved path falls outside it.
        /// </summary>
        private static string combineInsideFolder(string folder, string fileName)
        {
            string basePath = System.IO.Path.GetFullPath(folder);
            // GetFullPath resolves ".." parts. For example, folder "/cache" and name "../x"
            // resolve to "/x". A rooted name such as "/etc/x" replaces the folder entirely in
            // Path.Combine.
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
            // The trailing separator stops a sibling folder from passing: "/cache2/x" starts with
            // "/cache" but not with "/cache/".
            string prefix = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + System.IO.Path.DirectorySeparatorChar;
            // The ordinal comparison is case-sensitive, so a path that differs from the folder
            // only by letter case is rejected.
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid file name: " + fileName);
            }
            return fullPath;
        }

        /// <summary>
        /// Called only from the constructor, so the size check runs once per process; a log that
        /// grows past the limit while the app runs is rotated at the next start.
        /// </summary>
        private void handleAnxTouchLogFile()
        {
            String filePath = System.IO.Path.Combine(ANX_LOG_PATH, LATEST_ANX_FILE_NAME);
            if (!Directory.Exists(ANX_LOG_PATH))
            {
                Directory.CreateDirectory(ANX_LOG_PATH);
            }
            // if the current log file is too big, keep it as the previous log file and clear the current one
            if (File.Exists(filePath) && File.ReadAllText(filePath).Length >= MAX_LOG_SIZE)
            {
                // Only one previous log is kept. It is deleted first because File.Copy without the
                // overwrite flag throws when the destination already exists.
                String prevPath = System.IO.Path.Combine(ANX_LOG_PATH, PREVIOUS_ANX_FILE_NAME);
                if (File.Exists(prevPath))
                {
                    File.Delete(prevPath);
                }
                File.Copy(filePath, prevPath);
                // After this, the next log line creates a fresh current file.
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Thin wrappers around Newtonsoft.Json with default settings; every save and load method
        /// above goes through them.
        /// </summary>
        public T jsonToObj<T>(String val)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(val);
        }

        public String objToJson<T>(T obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Expects gzip data, not a zip archive; input that is not gzip makes GZipStream throw.
        /// </summary>
        public byte[] Decompress(byte[] data)
        {
            using (MemoryStream compressedStream = new MemoryStream(data))
            using (GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (MemoryStream resultStream = new MemoryStream())
            {
                zipStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }

        public byte[] compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                    // Closing the gzip stream writes its final block and footer into output;
                    // ToArray still works on a MemoryStream after it is closed.
                    gzip.Close();
                    return output.ToArray();

                }
            }
        }

        /// <summary>
        /// Returns the path of the zipped log folder, or null when no archive is found or an
        /// exception occurs.
        /// </summary>
        public String CompressATouchLogs()
        {
            try
            {
                String filePath = Path.Combine(ANX_ZIP_PATH, ZIP_ANX_FILE_NAME);

                // Lock the file while compressing it
                lock (fileLock)
                {
                    // Zips the whole log folder, subfolders included; an empty filter selects
                    // every file.
                    compress(filePath, ANX_LOG_PATH, true, "");
                }

                // The compress overload catches its own errors, so whether the file exists
                // afterwards is what decides the return value.
                if (File.Exists(filePath))
                {
                    return filePath;
                }
                System.Console.WriteLine("Failed to compress files to path = " + filePath);
                writeInfo("inside Compress(...) method - failed to create " + filePath, "File_System");
                return null;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                writeDebug(e.ToString(), "File_System");
                return null;
            }
        }

        /// <summary>
        /// Errors from FastZip are printed and logged at debug level, not thrown, so callers must
        /// check for the output file themselves.
        /// </summary>
        public void compress(string zipFileName, string sourceDirectory, bool recurse, string fileFilter)
        {
            try
            {
                FastZip fastZip = new FastZip();
                fastZip.CreateZip(zipFileName, sourceDirectory, recurse, fileFilter);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                writeDebug(e.ToString(), "File_System");
            }
        }

        /// <summary>
        /// Creates the folder, including any missing parents, only when it is absent.
        /// </summary>
        public void setDirectory(string directoryName)
        {
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        /// <summary>
        /// Copies files, overwriting any that already exist at the destination, and recurses into
        /// subfolders when copySubDirs is true. Throws DirectoryNotFoundException when the source
        /// folder is missing.
        /// </summary>
        static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {

            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDirName);

            // Check if the source directory exists
            if (!dir.Exists)
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);

            // Get the subdirectories for the specified directory
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it
            if (!Directory.Exists(destDirName))
                Directory.CreateDirectory(destDirName);

            // Get the files in the directory and copy them to the new location
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                String fileName = Path.Combine(destDirName, file.Name);
                file.CopyTo(fileName, true);
            }

            // If copying subdirectories, copy them and their contents to the new location
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string tempPath = System.IO.Path.Combine(destDirName, subdir.Name);
                    // Each subfolder is copied by the same method with the same flag, so the full
                    // depth is copied.
                    DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Loads the UI strings for a language from an embedded JSON resource. A language not in
        /// the switch leaves fileName empty, so only the prefix is looked up.
        /// </summary>
        public ResourceDictionary getResourceDictionary(Language lang)
        {
            string fileName = "";
            switch (lang)
            {
                case Language.HEBREW:
                    fileName = "Resources.he.txt";
                    break;
                case Language.ENGLISH:
                    fileName = "Resources.en.txt";
                    break;
                case Language.SPANISH:
                    fileName = "Resources.sp.txt";
                    break;
                case Language.PORTUGUESE:
                    fileName = "Resources.pt.txt";
                    break;
                case Language.CHINESE:
                    fileName = "Resources.ch.txt";
                    break;
            }

            var libPath = "LinphoneXamarin.Android.";

            // Resources are looked up in the assembly that contains contactDetail.
            var assembly = typeof(contactDetail).GetTypeInfo().Assembly;
            // The full resource name is the prefix followed by the file name, for example
            // "LinphoneXamarin.Android.Resources.en.txt". When no resource has that name the
            // stream is null, and the StreamReader constructor then throws ArgumentNullException.
            Stream stream = assembly.GetManifestResourceStream($"{libPath}{fileName}");

            String strResources = "";
            using (var reader = new StreamReader(stream))
            {
                strResources = reader.ReadToEnd();
            }
            Console.WriteLine("trace456: getResourceDictionary() " + strResources);
            // The resource text is parsed as JSON into a ResourceDictionary.
            return jsonToObj<ResourceDictionary>(strResources);
        }
    }

}
