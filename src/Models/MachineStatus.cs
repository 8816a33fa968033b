/*
 * Holds a machine's numeric id, name and status text.
 */
namespace Models
{
    public class MachineStatus
    {
        public int id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
    }
}
