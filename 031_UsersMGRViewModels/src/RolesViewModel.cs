/*
 * Wraps a Roles model for display, exposing its name and id as read-only properties.
 */
using UsersMGR.Model;
using UsersMGR.Repository;

namespace UsersMGR.ViewModels
{
    public class RolesViewModel : BaseViewModel
    {
        public UsersMGR.Model.Roles Role;

        public RolesViewModel(UsersMGR.Model.Roles Role)
        {
            this.Role = Role;
        }

        public string RoleName => Role.RoleName;
        public int Id => Role.Id;
    }
}
