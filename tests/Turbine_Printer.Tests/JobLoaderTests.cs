using System;
using System.Net;
using Services;
using WorkflowApiStub;
using Xunit;

namespace Turbine_Printer.Tests
{
    public class JobLoaderTests : IDisposable
    {
        private readonly WorkflowApi api = new WorkflowApi(ConfigurationService.ApiEndpoint);

        public JobLoaderTests()
        {
            api.Start();
        }

        public void Dispose()
        {
            api.Stop();
        }

        [Fact]
        public void KnownBarcodeGivesTheJobAndUnknownGivesNull()
        {
            var job = new JobLoader().FetchJob("1001");

            Assert.Equal("1001", job.job_number);
            Assert.Equal("1001_front.png", job.file_name);
            Assert.Equal("1001_front", job.job_name);
            Assert.Equal("1", job.quantity);
            Assert.Equal("ADULT 14x16", job.pallet);
            Assert.Equal("340", job.account_id);
            Assert.Null(new JobLoader().FetchJob("9999"));
        }

        [Fact]
        public void JobAnswerWithEmptyBodyGivesNull()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(ConfigurationService.ApiEndpoint + "print_jobs/1003/");
            listener.Start();
            // This answers one request only, and closes the response without writing a body.
            listener.BeginGetContext(result => listener.EndGetContext(result).Response.Close(), null);

            Assert.Null(new JobLoader().FetchJob("1003"));
            listener.Close();
        }
    }
}
