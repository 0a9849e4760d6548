/*
 * A role, held as an integer id and a name.
 */
namespace UsersMGR.Model
{
    public class Roles
    {
        public int Id { get; set; }
        public string RoleName { get; set; }
    }
}
