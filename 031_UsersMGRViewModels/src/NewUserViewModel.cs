/*
 * Backs a form that creates a new user: bound properties write straight into one User instance,
 * and login and password checks drive the flags the view shows. Each setter raises change
 * notifications for the computed properties that depend on it, so Havechanges, NewPasWrong and
 * NewLoginIsWrong are read again. The apply command fills defaults and calls AddUser, which
 * encodes the password, checks the login against the repository once more and only then creates
 * the user.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using UsersMGR.Helper;
using UsersMGR.Model;
using UsersMGR.Repository;

namespace UsersMGR.ViewModels
{
    public class NewUserViewModel : BaseViewModel
    {
        /// <summary>
        /// Within this class it is only assigned in the constructor; every setter mutates it and
        /// AddUser hands it to the repository.
        /// </summary>
        public User user;

        public NewUserViewModel()
        {
            user = new User();
        }

        private bool _havechanges;
        public bool Havechanges
        {
            // True only when the flag is set, no stored user has this login, and both password
            // boxes match; two unset boxes both read as "" and count as matching.
            get { return _havechanges && !Repository.Repository.IsLoginExist(Login, "") && nPas1 == nPas2; }
            set
            {
                _havechanges = value;
                OnPropertyChanged(() => Havechanges);
            }
        }


        public string Login
        {
            get { return user.Login; }
            set
            {
                user.Login = value;
                // Entering a login marks the form dirty, and clearing it to empty or null clears
                // the flag.
                _havechanges = !String.IsNullOrEmpty(user.Login);
                OnPropertyChanged(() => Login);
                OnPropertyChanged(() => NewLoginIsWrong);
                OnPropertyChanged(() => Havechanges);
            }
        }

        public string Name
        {
            get { return user.Name; }
            set
            {
                user.Name = value;
                OnPropertyChanged(() => Name);
                OnPropertyChanged(() => NewLoginIsWrong);
                OnPropertyChanged(() => Havechanges);
            }
        }

        public int Role
        {
            get { return user.Role; }
            set
            {
                user.Role = value;
                OnPropertyChanged(() => Role);
                OnPropertyChanged(() => NewLoginIsWrong);
                OnPropertyChanged(() => Havechanges);
                // A role change also sends a repository update with a null argument.
                Update();
            }
        }

        public string Comment
        {
            get { return user.Comment; }
            set
            {
                user.Comment = value;
                OnPropertyChanged(() => Comment);
                OnPropertyChanged(() => NewLoginIsWrong);
                OnPropertyChanged(() => Havechanges);
            }
        }

        private string _npas1;

        public string nPas1
        {
            get { return _npas1 ?? ""; }
            set
            {
                // Null is stored without the equality check and without re-raising NewPasWrong or
                // Havechanges; the getter then reads it back as "".
                if (value == null)
                {
                    _npas1 = value;
                    OnPropertyChanged(() => nPas1);
                    return;
                }
                if (_npas1 == value)
                    return;
                _npas1 = value;
                OnPropertyChanged(() => nPas1);
                OnPropertyChanged(() => NewPasWrong);
                OnPropertyChanged(() => Havechanges);
            }
        }

        private string _npas2;

        public string nPas2
        {
            get { return _npas2 ?? ""; }
            set
            {
                if (value == null)
                {
                    _npas2 = value;
                    OnPropertyChanged(() => nPas2);
                    return;
                }
                if (_npas2 == value)
                    return;
                _npas2 = value;
                // Only the confirmation box writes user.Password, so the model holds whatever was
                // last typed there.
                user.Password = value;
                OnPropertyChanged(() => nPas2);
                OnPropertyChanged(() => NewPasWrong);
                OnPropertyChanged(() => Havechanges);
            }
        }

        /// <summary>
        /// "abc" against "abd" shows the warning, while null against "" hides it because both
        /// getters turn null into "".
        /// </summary>
        public Visibility NewPasWrong => nPas1 == nPas2 ? Visibility.Hidden : Visibility.Visible;

        public Visibility NewLoginIsWrong => Repository.Repository.IsLoginExist(Login, "") ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand Applycmd => new BaseCommand(AplChngs, null);

        public ICommand Resetcmd => new BaseCommand(RestChngs, null);

        private void AplChngs()
        {
            user.Id = Guid.NewGuid();
            if (String.IsNullOrEmpty(user.Name))
                user.Name = "noname";
            Havechanges = false;
            AddUser();
        }

        private void RestChngs()
        {
            Havechanges = false;
        }

        private void Update()
        {
            Repository.Repository.Update(null);
        }

        public void AddUser()
        {
            user.Id = Guid.NewGuid();
            // Kept so the model can get the unencoded password back if creation is abandoned.
            var plainPassword = user.Password;
            if (!String.IsNullOrEmpty(user.Password))
            {
                var pass = user.Password;
                int key = 29;
                // A fixed suffix is appended and each character is XORed with the key, so a
                // 5-character password becomes 9 encoded characters.
                pass = pass + "guNa";
                StringBuilder data = new StringBuilder(pass);
                StringBuilder code = new StringBuilder(pass.Length);
                for (int i = 0; i < pass.Length; i++)
                {
                    char s = data[i];
                    s = (char)(s ^ key);
                    code.Append(s);

                }

                user.Password = code.ToString();
            }
            else
                user.Password = null;






            if (String.IsNullOrEmpty(user.Name))
                user.Name = "noname";

           
            // An empty login skips the duplicate check and goes straight to creation.
            if (!String.IsNullOrEmpty(Login))
            {
                if (Repository.Repository.IsLoginExist(Login, ""))
                {
                    // On a duplicate login the encoding is undone so a retry does not encode
                    // twice, and Havechanges is left as it was.
                    user.Password = plainPassword;
                    return;
                }
            }

            Repository.Repository.CreatUser(user);
            Havechanges = false;
        }
    }
}
