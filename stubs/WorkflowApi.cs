// Stand-in for the workflow web API that the print station talks to. It answers the calls the
// program makes from data.json beside it and serves the artwork and thumbnails from files/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WorkflowApiStub
{
    public class WorkflowApi
    {
        // The apiEndpoint of the program's App.config.
        public const string DefaultPrefix = "http://localhost:5080/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly JObject data;

        public WorkflowApi(string prefix)
        {
            this.prefix = prefix;
            data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            var api = new WorkflowApi(args.Length > 0 ? args[0] : DefaultPrefix);
            api.Start();
            Console.WriteLine("Workflow API stand-in listening on {0}", api.prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                try
                {
                    using (var response = context.Response)
                    {
                        Answer(context.Request, response);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, e.Message);
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
            var parts = path.Split('/');
            var call = request.HttpMethod + " " + path;

            if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "files")
            {
                var file = Path.Combine(folder, "files", Path.GetFileName(parts[1]));
                if (File.Exists(file))
                {
                    Send(response, 200, File.ReadAllBytes(file), "image/png");
                    return;
                }
                Send(response, 404, new { message = "No such file" });
                return;
            }

            var machine = Find("machines", "token", (request.Headers["Authorization"] ?? "").Replace("Token token=", ""));
            if (machine == null)
            {
                Send(response, 401, new { message = "Unknown machine token" });
                return;
            }
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());

            if (call == "GET status/machine")
            {
                Send(response, 200, new { id = machine["id"], name = machine["name"], status = machine["status"] });
            }
            else if (call == "POST employees/login")
            {
                var employee = Find("employees", "access_pin", form["access_pin"]);
                if (employee == null)
                    Send(response, 401, new { message = "Invalid access PIN" });
                else
                    Send(response, 200, new { message = "Logged in", employee_id = employee["employee_id"], employee_name = employee["employee_name"] });
            }
            else if (request.HttpMethod == "POST" && parts.Length == 3 && parts[0] == "employees" && parts[2] == "logout")
            {
                var employee = Find("employees", "employee_id", parts[1]);
                Send(response, employee == null ? 404 : 200, new { message = employee == null ? "Unknown employee" : "Logged out" });
            }
            else if (parts.Length == 3 && parts[0] == "print_jobs")
            {
                var job = Find("print_jobs", "id", parts[1]);
                if (job == null)
                {
                    Send(response, 404, new { message = "Unknown print job" });
                }
                else if (request.HttpMethod == "GET" && parts[2] == "turbine_job")
                {
                    var answer = (JObject)job.DeepClone();
                    var root = request.Url.GetLeftPart(UriPartial.Authority) + new Uri(prefix).AbsolutePath;
                    answer["artwork_file_path"] = root + job["artwork_file_path"];
                    answer["thumbnail_file_path"] = root + job["thumbnail_file_path"];
                    Send(response, 200, answer);
                }
                else if (request.HttpMethod == "PATCH" && (parts[2] == "file_loaded" || parts[2] == "file_printed"))
                {
                    Console.WriteLine("{0:u} machine {1}: print job {2} {3} by employee {4}", DateTime.Now, machine["name"], parts[1], parts[2], form["employee_id"]);
                    Send(response, 200, new { message = "Activity recorded" });
                }
                else
                {
                    Send(response, 404, new { message = "No such call" });
                }
            }
            else
            {
                Send(response, 404, new { message = "No such call" });
            }
        }

        private JObject Find(string list, string key, string value)
        {
            return data[list].Children<JObject>().FirstOrDefault(item => (string)item[key] == value);
        }

        private static void Send(HttpListenerResponse response, int status, object body)
        {
            Send(response, status, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), "application/json");
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
