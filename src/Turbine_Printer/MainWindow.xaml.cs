/*
 * Drives a WPF operator station that loads print jobs into a printer hot folder. Startup runs on a
 * thread-pool thread: it reads the machine token, makes sure the hot folder and the lookup folder
 * exist, checks the machine against the REST API and, if that works, wires up the login and
 * job-scan handlers through the Dispatcher. After a PIN login, each scanned job ID is cleaned, its
 * job record is fetched, its artwork is downloaded into the hot folder and the job is reported
 * back to the API as loaded. CurrentJob, JobReady and the shared timer tie these steps together:
 * job entry is locked while one load runs, and the timer fails a load that takes too long.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Models;
using Turbine_Printer.Properties;
using Services;
using IxnoVan;
using RestSharp;
using log4net;
using System.Threading.Tasks;
using System.Net;
using System.Windows.Input;
using System.Reflection;

namespace Turbine_Printer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created again by every DisableJobEntry call and stopped by EnableJobEntry. Its Elapsed
        /// handler runs on a thread-pool thread, so ResetJob has to reach the UI through the
        /// Dispatcher.
        /// </summary>
        static System.Timers.Timer jobTimer;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string ApiKey { get; set; }
        private string MachineName { get; set; }
        private string OperatorName { get; set; }
        private int OperatorId { get; set; }
        private Job CurrentJob { get; set; }

        /// <summary>
        /// Gate for InitJobDataRequest. DisableJobEntry clears it when a load starts, and
        /// EnableJobEntry sets it again when the load completes or fails.
        /// </summary>
        bool JobReady = true;
        /// <summary>
        /// Read from configuration once, when the window is built. InitJobDataRequest and
        /// GetRelatedArxFile read ConfigurationService.PrinterHotFolderPath directly instead.
        /// </summary>
        string printer_hot_folder_path = ConfigurationService.PrinterHotFolderPath;

        public MainWindow()
        {
            InitializeComponent();
            Title = string.Format("Turbine - File Printer - {0}", getRunningVersion());
            // The startup work includes blocking REST calls and folder creation, so it runs off
            // the UI thread. Each UI update it makes is marshalled back with Dispatcher.Invoke.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(StartApp));
        }

        private Version getRunningVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // jobTimer is null until the first job is scanned. Disposing it stops any further
            // Elapsed callbacks after the window closes.
            if (jobTimer != null)
            {
                jobTimer.Dispose();
            }
        }

        /// <summary>
        /// Runs once, on a pool thread. The job and login handlers are attached only on the success
        /// path, so a missing token or an unknown machine leaves the window unable to take input.
        /// </summary>
        private void StartApp(object state)
        {
            ApiKey = ConfigurationService.MachineToken;
            log.DebugFormat("API Key present: {0}", !string.IsNullOrEmpty(ApiKey));
            // Folder failures are only reported on screen, and startup goes on to the machine
            // check regardless.
            SetupFolders();

            if (!string.IsNullOrEmpty(ApiKey))
            {
                if (GetMachineStatus())
                {
                    LoadApp();
                }
                else
                {
                    // LockDownApp ends with HideActionButtons, which makes the login panel
                    // visible. HideAllButtons has to run afterwards so that the login panel and
                    // the machine panel both end up hidden.
                    this.Dispatcher.Invoke(() => LockDownApp("Error. Couldn't find the machine in Turbine. Please speak to a supervisor."));
                    this.Dispatcher.Invoke(() => HideAllButtons());
                }
            }
            else
            {
                this.Dispatcher.Invoke(() => LockDownApp("Error. Couldn't find the machine configuration settings to boot. Please speak to a supervisor."));
                this.Dispatcher.Invoke(() => HideAllButtons());
            }
        }
        private void LoadApp()
        {
            // MachineName was set by GetMachineStatus. If the API returned no name, it is null or
            // blank and the display keeps its previous text.
            this.Dispatcher.Invoke(() => DisplayMachineName(MachineName));
            this.Dispatcher.Invoke(() => DisplayStatusMessage("Please login with your employee access PIN to start loading jobs."));
            this.Dispatcher.Invoke(() => AttachEvents());
            this.Dispatcher.Invoke(() => AttachLoadEvents());
        }

        private void LoginEmployee()
        {
            this.Dispatcher.Invoke(() => DisplayOperatorName(OperatorName));
            this.Dispatcher.Invoke(() => ShowActionButtons());
            this.Dispatcher.Invoke(() => DisplayStatusMessage("Successfully logged in. Please start scanning jobs to load the print queue."));
            // Called from AttemptLogin, which runs from UI event handlers, so the focus call is
            // already on the UI thread.
            JobIdField.Focus();
        }

        private void LogoutEmployee()
        {
            var client = new RestClient(ConfigurationService.ApiEndpoint);
            var logout_request = GenerateApiRequest("employees/" + OperatorId.ToString() + "/logout", Method.POST);

            IRestResponse logout_response = client.Execute(logout_request);

            // Only exactly 200 counts as a successful logout. Any other code keeps the operator
            // logged in on screen.
            if (ReturnNumericStatusCode(logout_response.StatusCode) == 200)
            {
                HideActionButtons();
                this.Dispatcher.Invoke(() => DisplayStatusMessage("Operator has been logged out. Please login to start printing."));
                // Resetting OperatorId to 0 means later file_loaded reports carry employee_id 0
                // until the next login.
                OperatorId = 0;
                PinLoginField.Focus();
                ThumbnailOne.Source = null;
                ThumbnailTwo.Source = null;
                // Clears any job that is mid-load. A pending InitJobDataRequest then sees that
                // CurrentJob has changed after its download and stops.
                ResetCurrentJob();
            }
            else
            {
                this.Dispatcher.Invoke(() => DisplayStatusMessage("Could not logout the employee. Please try again or restart the application."));
            }
        }

        private void SetTimer()
        {
            // JobTimeInterval is parsed as milliseconds for System.Timers.Timer. A value that is
            // not numeric throws FormatException at the point a job is scanned.
            int timer_intervals = int.Parse(ConfigurationService.JobTimeInterval);
            jobTimer = new System.Timers.Timer(timer_intervals);
            // Hook up the Elapsed event for the timer. 
            jobTimer.Elapsed += ResetJob;
            // AutoReset defaults to true, so Elapsed keeps firing every interval until
            // EnableJobEntry stops the timer.
            jobTimer.Enabled = true;
        }

        private void ResetJob(Object source, ElapsedEventArgs e)
        {
            log.DebugFormat("Timer to reset elapsed.");
            CurrentJobFailed("Timer for job load failed and a new job can now be scanned.");
        }

        /// <summary>
        /// Used both by the timer and by the load paths. Clearing CurrentJob is what tells an
        /// in-flight download, when it resumes, that its load has been abandoned.
        /// </summary>
        private void CurrentJobFailed(string error_message)
        {
            this.Dispatcher.Invoke(() =>
            {
                DisplayStatusMessage(error_message);
                ResetCurrentJob();
                EnableJobEntry();
            });
        }

        /// <summary>
        /// Runs on the startup pool thread, which is why the error messages go through the
        /// Dispatcher. An existing folder is left untouched.
        /// </summary>
        private void SetupFolders()
        {
            if (!Directory.Exists(printer_hot_folder_path))
            {
                try
                {
                    Directory.CreateDirectory(printer_hot_folder_path);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(() => DisplayStatusMessage("Path to the printer hotfolder doesn't exist and can't be created. Please contact a supervisor." + ex));
                }
            }
            
            if (!Directory.Exists(ConfigurationService.NasLookupPath))
            {
                try
                {
                    Directory.CreateDirectory(ConfigurationService.NasLookupPath);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(() => DisplayStatusMessage("Path to the temprorary hotfolder doesn't exist and can't be created. Please contact a supervisor." + ex));
                }
            }
            
        }

        /// <summary>
        /// Stopping the timer first stops a finished or failed job from being failed again when the
        /// interval elapses.
        /// </summary>
        private void EnableJobEntry()
        {
            if (jobTimer != null)
            {
                jobTimer.Stop();
            }
            JobReady = true;
            JobIdField.IsEnabled = true;
            JobLoadButton.IsEnabled = true;
            ClearAndFocusField(JobIdField);
        }
        /// <summary>
        /// Must run on the UI thread because it touches controls. It starts a fresh timer, so the
        /// load has one interval to finish before ResetJob fails it.
        /// </summary>
        private void DisableJobEntry()
        {
            JobReady = false;
            JobIdField.IsEnabled = false;
            JobLoadButton.IsEnabled = false;
            SetTimer();
            jobTimer.Start();
        }

        /// <summary>
        /// Reads the file name and thumbnail from CurrentJob before ResetCurrentJob clears it, so
        /// the reset must stay last. Example: file_name "ABC_123_front.png" reports job "ABC_123"
        /// with activity "scanned", which SetJobActivity sends to file_loaded.
        /// </summary>
        private void CompleteJobLoad()
        {
            string job_id = GetJobIdFromFilePath(CurrentJob.file_name);
            BitmapImage image = GetBitmapFromThumbURL(CurrentJob.thumbnail_file_path);
            if (image != null)
            {
                AddToThumbnailDisplay(image);
            }
            if (job_id != null )
            {
                SetJobActivity(job_id, "scanned");
            }
            this.Dispatcher.Invoke(() => EnableJobEntry());
            this.Dispatcher.Invoke(() => DisplayStatusMessage("All files loaded for this job. Ready for next job."));
            ResetCurrentJob();
        }

        private void ResetCurrentJob()
        {
            CurrentJob = null;
        }

        /// <summary>
        /// Keeps the two most recent thumbnails: the previous newest moves to the second slot and
        /// the older one is dropped.
        /// </summary>
        private void AddToThumbnailDisplay(BitmapImage bitmap)
        {   
            ThumbnailTwo.Source = ThumbnailOne.Source;
            ThumbnailOne.Source = bitmap;
        }

        private BitmapImage GetBitmapFromThumbURL(string thumb_file_path)
        {
            log.DebugFormat("Setting the thumbnail to download and display: {0}", thumb_file_path);
            // Only a well-formed absolute URI produces an image. Anything else returns null and
            // the thumbnail slots stay as they are. BitmapImage loads the URI itself, so the
            // download happens inside WPF.
            if (Uri.IsWellFormedUriString(thumb_file_path, UriKind.Absolute))
            {
                BitmapImage thumb = new BitmapImage();
                thumb.BeginInit();
                thumb.UriSource = new Uri(thumb_file_path, UriKind.Absolute);
                thumb.EndInit();
                return thumb;
            }
            return null;
        }
        
        private bool GetMachineStatus()
        {
            RestClient client = new RestClient(ConfigurationService.ApiEndpoint);
            log.DebugFormat("API Endpoint is: {0}", ConfigurationService.ApiEndpoint);

            RestRequest request = GenerateApiRequest("status/machine", Method.GET);
            IRestResponse<MachineStatus> response = client.Execute<MachineStatus>(request);
            log.DebugFormat("Response from machine status: {0}", response.StatusCode);

            // Any status other than 200, including transport failures, makes StartApp lock the app
            // down.
            if (ReturnNumericStatusCode(response.StatusCode) == 200)
            {
                // A 200 response with no body still counts as success, leaving MachineName null.
                MachineName = response.Data?.name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called once from LoadApp. Calling it again would attach the handlers twice, and each
        /// click or Return would then trigger two logins.
        /// </summary>
        private void AttachEvents()
        {
            LoginDisplay.Visibility = Visibility.Visible;
            PinLoginField.KeyDown += OnLoginDownHandler;
            LoginButton.Click += LoginButton_Click;
            LogoutButton.Click += LogoutButton_Click;
            PinLoginField.Focus();
        }

        private void AttachLoadEvents()
        {
            JobIdField.KeyDown += OnJobEnterHandler;
            JobLoadButton.Click += JobLoadButton_Click;
            JobIdField.Focus();
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            AttemptLogin(PinLoginField.Text);
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            LogoutEmployee();
        }

        private void JobLoadButton_Click(object sender, RoutedEventArgs e)
        {
            InitJobDataRequest(JobIdField.Text);
        }

        /// <summary>
        /// Only Return submits the PIN. Other keys fall through to normal text entry.
        /// </summary>
        private void OnLoginDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AttemptLogin(PinLoginField.Text);
            }
        }

        private void OnJobEnterHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                InitJobDataRequest(JobIdField.Text);
            }
        }

        /// <summary>
        /// Returns the window to the logged-out layout. JobCountDisplay is hidden here, but
        /// ShowActionButtons never shows it again.
        /// </summary>
        private void HideActionButtons()
        {
            LoginDisplay.Visibility = Visibility.Visible;
            OperatorDisplay.Visibility = Visibility.Hidden;
            JobDataDisplay.Visibility = Visibility.Hidden;
            JobCountDisplay.Visibility = Visibility.Hidden;
            JobScanDisplay.Visibility = Visibility.Hidden;
        }
        private void ShowActionButtons()
        {
            LoginDisplay.Visibility = Visibility.Hidden;
            OperatorDisplay.Visibility = Visibility.Visible;
            JobDataDisplay.Visibility = Visibility.Visible;
            JobScanDisplay.Visibility = Visibility.Visible;
        }

        private void HideAllButtons()
        {
            LoginDisplay.Visibility = Visibility.Hidden;
            OperatorDisplay.Visibility = Visibility.Hidden;
            JobCountDisplay.Visibility = Visibility.Hidden;
            JobScanDisplay.Visibility = Visibility.Hidden;
            JobDataDisplay.Visibility = Visibility.Hidden;
            MachineDisplay.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds the same Token authorization header as GenerateApiRequest and sends the PIN as a
        /// POST parameter. The return value is not used by either caller.
        /// </summary>
        private bool AttemptLogin(string access_pin)
        {
            if (!string.IsNullOrWhiteSpace(access_pin))
            {
                var client = new RestClient(ConfigurationService.ApiEndpoint);
                var request = new RestRequest("employees/login", Method.POST);

                request.AddHeader("Authorization", string.Format("Token token={0}", ApiKey));
                request.AddParameter("access_pin", access_pin);

                IRestResponse<EmployeeLogin> response = client.Execute<EmployeeLogin>(request);

                // If Data is null, the lifted comparison null > 0 is false, so a 200 with an
                // unreadable body is treated as an invalid PIN.
                if (ReturnNumericStatusCode(response.StatusCode) == 200 && response.Data?.employee_id > 0)
                {
                    OperatorName = response.Data.employee_name;
                    OperatorId = response.Data.employee_id;
                    PinLoginField.Text = "";
                    LoginEmployee();
                    return true;
                }
                else
                {
                    this.Dispatcher.Invoke(() => DisplayStatusMessage("Employee pin number invalid. Please try again"));
                    return false;
                }
            }
            else
            {
                this.Dispatcher.Invoke(() => DisplayStatusMessage("Employee pin number blank. Please try again"));
                return false;
            }
        }

        private void LockDownApp(string lock_reason)
        {
            DisplayOperatorName("Not Found");
            DisplayStatusMessage(lock_reason);
            HideActionButtons();
        }

        /// <summary>
        /// Keeps everything before the last underscore of the file name without extension. Example:
        /// "ABC_123_front.png" becomes "ABC_123_front", LastIndexOf gives 7, and the result is
        /// "ABC_123". A name with no underscore, or one only at index 0, comes back whole. A null
        /// path gives null.
        /// </summary>
        private string GetJobIdFromFilePath(string filePath)
        {
            string JobId = Path.GetFileNameWithoutExtension(filePath);
            if (JobId != null)
            {
                int itemLen = JobId.LastIndexOf("_");
                if (itemLen > 0)
                {
                    JobId = JobId.Substring(0, itemLen);
                }
            }
            return JobId;
        }

        private void ClearField(TextBox textBox)
        {
            textBox.Text = "";
        }
        private void ClearAndFocusField(TextBox textBox)
        {
            ClearField(textBox);
            textBox.Focus();
        }

        /// <summary>
        /// Runs on the UI thread from a click or Return. The job fetch is synchronous, and only the
        /// download is awaited, so the code after the await resumes on the UI thread.
        /// </summary>
        private async void InitJobDataRequest(string job_id)
        {
            // Strips every character that is not an ASCII letter or digit. Example: "AB-12 3"
            // becomes "AB123".
            string clean_job_id = Regex.Replace(job_id, "[^a-zA-Z0-9]", "");
            log.DebugFormat("Starting job request for job: {0}", job_id);
            this.Dispatcher.Invoke(() => DisplayStatusMessage($"Job ID clean is {clean_job_id}."));

            // A blank ID, or a scan while a load is still running, takes the else branch. That
            // fails the current job, clears it and re-enables entry.
            if (!string.IsNullOrWhiteSpace(clean_job_id) && JobReady)
            {
                log.DebugFormat("Job id is not null and job ready.");
                DisableJobEntry();
                CurrentJob = GetJobDataJson(clean_job_id);
                // Captures this load's job so that after the await it can tell whether the timer,
                // a logout or another scan has replaced or cleared CurrentJob.
                Job loading_job = CurrentJob;
                if (CurrentJob != null)
                {
                    // The query-stripped path is only logged. The download below uses the full
                    // URL, query included.
                    string artwork_file_path_without_query_string = CurrentJob.artwork_file_path.Split('?')[0];
                    string download_to_path = $@"{ConfigurationService.PrinterHotFolderPath}\{CurrentJob.file_name}";
                    log.DebugFormat("Job loaded, artwork file path: {0}", artwork_file_path_without_query_string);
                    await DownloadFileToHotFolder(download_to_path, CurrentJob.artwork_file_path);
                    // The job timer may have failed this job during the download, and another scan
                    // may have started a new one; this load is then over.
                    if (CurrentJob != loading_job)
                    {
                        return;
                    }
                    // DownloadFileToHotFolder returns the destination path even when the download
                    // fails, so the presence of the file is the only success check.
                    if (File.Exists(download_to_path))
                    {
                        new ImageScaler().CalculateArtworkScale(download_to_path, CurrentJob);
                        SetPrintDataDisplay(CurrentJob);
                        CompleteJobLoad();
                    }
                    else
                    {
                        // The following status message replaces this one on screen, though both
                        // are logged.
                        CurrentJobFailed("Could not send data to Brother to print.");
                        this.Dispatcher.Invoke(() => DisplayStatusMessage("Could not send data to Brother to process."));
                    }

                }
                else
                {
                    CurrentJobFailed("Job data could not be retrieved from Turbine.");
                }
            }
            else
            {
                CurrentJobFailed("Timer for job load failed and a new job can now be scanned.");
                this.Dispatcher.Invoke(() => DisplayStatusMessage("Job ID invalid or blank. Please try again."));
            }
        }

        /// <summary>
        /// Copies the named file from the NAS lookup folder into the hot folder. It returns true
        /// only when a copy actually happened, and false if the source is missing, the target
        /// already exists or the copy throws.
        /// </summary>
        private bool GetRelatedArxFile(string file_name)
        {
            
            string location_to_find_arx = string.Format(@"{0}\{1}", ConfigurationService.NasLookupPath, file_name);
            log.DebugFormat("Looking for arx file to attach to art: {0}", file_name);
            log.DebugFormat("Looking for arx path to attach to art: {0}", location_to_find_arx);
            if (File.Exists(location_to_find_arx))
            {
                string copy_to_hotfolder = string.Format(@"{0}\{1}", ConfigurationService.PrinterHotFolderPath, file_name);
                log.DebugFormat("Copying ARX file to attach to art: {0}", copy_to_hotfolder);
                if (!File.Exists(copy_to_hotfolder))
                {
                    try
                    {
                       File.Copy(location_to_find_arx, copy_to_hotfolder);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(() => DisplayStatusMessage("Could not copy ARX file from remote destination." + ex));
                        return false;
                    }
                }
                else
                {
                    log.DebugFormat("ARX file already copied to destination: {0}", file_name);
                    return false;
                }
            }
            else
            {
                log.DebugFormat("Could not find ARX file to attach to art: {0}", file_name);
                return false;
            }
        }

        /// <summary>
        /// Runs the blocking WebClient download on a pool thread. WebException is only logged and
        /// the same destination path is returned either way, so the caller checks the file on disk.
        /// url_filename is used only for logging.
        /// </summary>
        private Task<string> DownloadFileToHotFolder(string LocalDestination, string FileUrl)
        {

            return Task.Run(() => {
                this.Dispatcher.Invoke(() => DisplayStatusMessage($"Downloading file url: {FileUrl}"));
                var url_filename = HttpUtility.UrlDecode(Path.GetFileNameWithoutExtension(FileUrl));
                log.DebugFormat("File without extension from url is: {0}", url_filename);
                using (var client = new WebClient())
                {
                    try
                    {
                        client.DownloadFile(FileUrl, LocalDestination);
                        return LocalDestination;
                    }
                    catch (WebException ex)
                    {
                        log.DebugFormat("Could not download file: {0}", ex);
                        return LocalDestination;
                    }
                }
            });
        }

        /// <summary>
        /// Delegates to JobLoader.FetchJob. A null result is passed through, and InitJobDataRequest
        /// reports it as a retrieval failure.
        /// </summary>
        private Job GetJobDataJson(string job_id)
        {
            log.DebugFormat("Fetching job id: {0}", job_id);
            var job_loader = new JobLoader();
            Job job = job_loader.FetchJob(job_id);
            if (job != null)
            {
                log.DebugFormat("Received job from job loader?: {0}", job.job_number);
                log.DebugFormat("Job loaded, adding to work list: {0}", job.artwork_file_path);
                log.DebugFormat("Job loaded, account id is: {0}", job.account_id);
                return job;
            }

            return null;
        }

        private void ClearPrintDataDisplay()
        {
            JobPrintPallet.Text = "";
            JobDesignWidth.Text = "";
            JobPrintPosition.Text = "";
        }

        private void SetPrintDataDisplay(Job job)
        {
            JobPrintPallet.Text = job.pallet;
            JobDesignWidth.Text = job.print_width;
            JobPrintPosition.Text = job.print_location;
        }

        /// <summary>
        /// Every message is logged, but a blank one leaves the previous on-screen text in place.
        /// </summary>
        private void DisplayStatusMessage(string status_message)
        {
            log.DebugFormat(status_message);
            if (!string.IsNullOrWhiteSpace(status_message))
            {
                StatusMessageText.Text = status_message;
            }
        }

        private void DisplayOperatorName(string operator_name)
        {
            if (!string.IsNullOrWhiteSpace(operator_name))
            {
                OperatorNameTextBlock.Text = operator_name;
            }
        }

        private void DisplayMachineName(string machine_name)
        {
            if (!string.IsNullOrWhiteSpace(machine_name))
            {
                MachineNameTextBlock.Text = machine_name;
            }
        }

        /// <summary>
        /// Any activity other than "printed" goes to file_loaded. For example, the "scanned" sent
        /// by CompleteJobLoad becomes PATCH print_jobs/{id}/file_loaded. It is called on the UI
        /// thread, so the request blocks the window until it returns.
        /// </summary>
        private void SetJobActivity(string job_id, string activity_type)
        {
            try
            {
                var client = new RestClient(ConfigurationService.ApiEndpoint);
                RestRequest request;

                if (activity_type == "printed")
                {
                    request = new RestRequest("print_jobs/" + job_id + "/file_printed", Method.PATCH);
                }
                else
                {
                    request = new RestRequest("print_jobs/" + job_id + "/file_loaded", Method.PATCH);
                }
                
                request.AddHeader("Authorization", string.Format("Token token={0}", ApiKey));
                request.AddParameter("employee_id", OperatorId);

                IRestResponse response = client.Execute(request);
                log.DebugFormat("Response from the activity: {0}", response.Content);
                // Non-200 responses are only logged. The job load still counts as complete on
                // screen.
                if (ReturnNumericStatusCode(response.StatusCode) == 200)
                {
                    this.Dispatcher.Invoke(() => DisplayStatusMessage("Job was updated in the workflow system."));
                }
                else
                {
                    log.DebugFormat("Job could not be updated in the workflow system.");
                }

            }
            catch (WebException ex)
            {
                log.DebugFormat($"Job could not be updated in the workflow system: {ex}.");
            }
        }

        /// <summary>
        /// Casts the enum to its numeric value, for example HttpStatusCode.OK to 200. Callers
        /// compare against 200 only, so 201 or 204 count as failures.
        /// </summary>
        private int ReturnNumericStatusCode(HttpStatusCode status_code)
        {
            return (int)status_code;
        }

        /// <summary>
        /// Attaches the machine token as "Token token=..." to a request for the given resource and
        /// method. The client with the API endpoint is created separately by each caller.
        /// </summary>
        private RestRequest GenerateApiRequest(string api_name, Method api_method)
        {
            RestRequest api_request = new RestRequest(api_name, api_method);
            api_request.AddHeader("Authorization", string.Format("Token token={0}", ApiKey));
            return api_request;
        }
    }
}
