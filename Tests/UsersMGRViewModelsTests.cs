using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UsersMGR.ViewModels;

namespace Tests
{
    // The view model's property setters raise changes of Visibility properties (PresentationCore),
    // which Mono lacks, so the user is filled through its public field as nPas2 and Login fill it.
    [TestClass]
    public class UsersMGRViewModelsTests
    {
        [TestMethod]
        public void ApplyEncodesPasswordThenNeedsRepositoryConnection()
        {
            var vm = new NewUserViewModel();
            vm.user.Password = "x";
            // No InitConnection: the insert fails, no user is reported created.
            Assert.ThrowsException<InvalidOperationException>(() => vm.Applycmd.Execute(null));
            Assert.AreEqual("ezhS|", vm.user.Password); // ("x" + "guNa") XOR 29
            Assert.AreEqual("noname", vm.user.Name);
            Assert.AreNotEqual(Guid.Empty, vm.user.Id);
            Assert.IsFalse(vm.Havechanges);

            var noPassword = new NewUserViewModel();
            noPassword.user.Password = "";
            Assert.ThrowsException<InvalidOperationException>(() => noPassword.AddUser());
            Assert.IsNull(noPassword.user.Password);
        }

        [TestMethod]
        public void RepositoryInitConnectionFailsWithoutServer()
        {
            Assert.IsFalse(UsersMGR.Repository.Repository.InitConnection(
                "Server=127.0.0.1,1;Database=Sector;User Id=u;Password=p;Connect Timeout=2"));
            Assert.IsFalse(UsersMGR.Repository.Repository.IsLoginExist("", ""));
        }
    }
}
