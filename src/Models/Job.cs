/*
 * Holds one print job's settings; the constructor copies its arguments into properties and derives
 * job_name from file_name through CleanupJobName. JobLoader builds instances from API data,
 * passing quantity "1" and an empty barcode_id.
 */
using System.IO;

namespace Models
{
    public class Job
    {
        public string job_number { get; set; }
        public string file_name { get; set; }
        public string job_name { get; set; }
        public string color { get; set; }
        public string print_location { get; set; }
        public string artwork_file_path { get; set; }
        public string thumbnail_file_path { get; set; }
        public string offline_file_path { get; set; }
        public string pallet { get; set; }
        public bool fleece { get; set; }
        public bool neck_tag { get; set; }
        public bool sleeve_print { get; set; }
        public string quantity { get; set; }
        public string x_offset { get; set; }
        public string y_offset { get; set; }
        public string print_width { get; set; }
        public string barcode_id { get; set; }
        public string account_id { get; set; }

        /// <summary>
        /// barcode_id and account_id default to empty strings. Quantity, offsets and print width
        /// stay strings and are not parsed or checked here.
        /// </summary>
        public Job(string job_number, string file_name, string color, string print_location, string artwork_file_path, string thumbnail_file_path, string offline_file_path, string pallet, bool fleece, bool neck_tag, bool sleeve_print, string quantity, string x_offset, string y_offset, string print_width, string barcode_id = "", string account_id = "")
        {
            this.job_number = job_number;
            this.file_name = file_name;
            // job_name is computed once, so setting file_name later does not update it.
            this.job_name = CleanupJobName(file_name);
            this.color = color;
            this.print_location = print_location;
            this.artwork_file_path = artwork_file_path;
            this.thumbnail_file_path = thumbnail_file_path;
            this.offline_file_path = offline_file_path;
            this.pallet = pallet;
            this.fleece = fleece;
            this.neck_tag = neck_tag;
            this.sleeve_print = sleeve_print;
            this.quantity = quantity;
            this.x_offset = x_offset;
            this.y_offset = y_offset;
            this.print_width = print_width;
            this.barcode_id = barcode_id;
            this.account_id = account_id;
        }

        /// <summary>
        /// Drops any directory and the last extension, turns spaces into underscores, and keeps at
        /// most 60 characters. For example, "C:\art\My Shirt Front.png" gives "My_Shirt_Front". A
        /// null file_name yields null from Path.GetFileNameWithoutExtension, so the Replace call
        /// throws.
        /// </summary>
        private string CleanupJobName(string file_name)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file_name);
            fileNameWithoutExtension = fileNameWithoutExtension.Replace(' ', '_');
            // Names of 60 characters or fewer pass unchanged; longer names are cut to their first
            // 60 characters.
            fileNameWithoutExtension = fileNameWithoutExtension.Length < 60 ? fileNameWithoutExtension : fileNameWithoutExtension.Substring(0, 60);
            return fileNameWithoutExtension;
        }
    }
}
