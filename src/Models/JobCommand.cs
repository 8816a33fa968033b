/*
 * Holds a status string and a command string.
 */
namespace Models
{
    internal class JobCommand
    {
        public string status { get; set; }
        public string command { get; set; }
    }
}
