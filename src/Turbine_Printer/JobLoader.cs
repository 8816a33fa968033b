/*
 * Fetches a print job by barcode from the REST API and turns it into a Job. FetchJob calls
 * GetJobData, which sends an authorized GET and deserializes a 200 response into JobData. FetchJob
 * then builds the file name and creates the Job. Any other status, or a body that deserializes to
 * null, ends in a null return that is logged at debug level.
 */
using log4net;
using Models;
using Newtonsoft.Json;
using RestSharp;
using Services;
using System.IO;
using System.Net;
using System.Reflection;

namespace Turbine_Printer
{
    class JobLoader
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null when no job data arrives. As an example, identifier "A123" and artwork
        /// ".../art.png?v=1" give file_name "A123.png", which also becomes job_name "A123".
        /// </summary>
        public Job FetchJob(string barcode)
        {
            var job_data = GetJobData(barcode);
            if (job_data != null)
            {
                log.DebugFormat("Received job_data from GetJobData: {0} {1}", job_data.id, job_data.artwork_file_path);
                // The artwork path may be a URL with a query string, so anything after "?" is cut
                // off before the extension is taken; "art.png?v=1.2" gives ".png".
                var extension = Path.GetExtension(job_data.artwork_file_path.Split('?')[0]);
                // An artwork path with no extension leaves the identifier alone as the file name.
                var file_name = string.Format("{0}{1}", job_data.identifier, extension);
                log.DebugFormat("Filename value is: {0}", file_name);
                var job = new Job(job_data.id, file_name, job_data.color, job_data.print_location, job_data.artwork_file_path, job_data.thumbnail_file_path, job_data.offline_file_path, job_data.pallet, job_data.fleece, job_data.neck_tag, job_data.sleeve_print, "1", job_data.x_offset, job_data.y_offset, job_data.print_width, "", job_data.account_id);
                log.DebugFormat("Creating new job from API: {0} {1} {2} {3}", job_data.id, file_name, job_data.artwork_file_path, job_data.thumbnail_file_path);
                return job;
            }
            else
            {
                log.Debug("Job data was null, cannot load job.");
            }
            return null;
        }

        private JobData GetJobData(string barcode)
        {
            log.InfoFormat("Fetching job id: {0}", barcode);
            var resource = string.Format("print_jobs/{0}/turbine_job", barcode);
            // A new client is created on each call, with the base URL read from configuration each
            // time.
            var client = new RestClient(ConfigurationService.ApiEndpoint);
            var request = new RestRequest(resource, Method.GET);
            log.DebugFormat("Making API request for job data: {0}{1}", ConfigurationService.ApiEndpoint, resource);
            // The header value takes the form "Token token=" followed by the configured machine
            // token.
            request.AddHeader("Authorization", string.Format("Token token={0}", ConfigurationService.MachineToken));
            request.AddParameter("dev_mode", ConfigurationService.DevMode);

            var response = client.Execute(request);
            // Only exactly 200 counts as success. Other 2xx codes, and a status of 0 when no
            // response arrives, all return null.
            if (ReturnNumericStatusCode(response.StatusCode) == 200)
            {
                log.DebugFormat("Received JSON response from API: {0}", response.Content);
                // An empty or "null" body deserializes to null, which FetchJob treats as no job.
                var jobData = JsonConvert.DeserializeObject<JobData>(response.Content);
                log.DebugFormat("Job data response deserialized for job identifier: {0}", jobData?.identifier);
                return jobData;
            }
            else
            {
                log.DebugFormat("Couldn't load design data for this error: {0} {1}", response.Content, response.StatusCode);
            }
            return null;
        }

        /// <summary>
        /// Casts the enum to its integer value, so HttpStatusCode.OK gives 200.
        /// </summary>
        private int ReturnNumericStatusCode(HttpStatusCode status_code)
        {
            return (int)status_code;
        }
    }
}
