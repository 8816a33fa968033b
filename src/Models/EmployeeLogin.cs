/*
 * Holds a login result message with the employee's id and name.
 */
namespace Models
{
    public class EmployeeLogin
    {
        public string message { get; set; }
        public int employee_id { get; set; }
        public string employee_name { get; set; }
    }
}
