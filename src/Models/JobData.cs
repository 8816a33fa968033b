/*
 * Receives the JSON body of the turbine_job API response, which JobLoader deserializes with
 * Json.NET. FetchJob copies most fields into a Job, using id as the job number and identifier as
 * the base of the file name.
 */
namespace Models
{
    internal class JobData
    {
        public string id { get; set; }
        public string account_id { get; set; }
        public string quantity { get; set; }
        public string identifier { get; set; }
        public string print_location { get; set; }
        public string color { get; set; }
        public string artwork_file_path { get; set; }
        public string thumbnail_file_path { get; set; }
        public string offline_file_path { get; set; }
        public string pallet { get; set; }
        public bool fleece { get; set; }
        public bool neck_tag { get; set; }
        public bool sleeve_print { get; set; }
        public bool approved { get; set; }
        public string x_offset { get; set; }
        public string y_offset { get; set; }
        public string print_width { get; set; }
    }
}
