using System;
using System.Collections.Generic;
using Sector.Account;
using STS.Info;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Рабочее место для входа: ключ (профиль лицензии) с его номером, сроком и опциями.
    /// </summary>
    public class Workplace
    {
        private readonly KeyInfo _key;

        public Workplace(KeyInfo key)
        {
            _key = key;
        }

        /// <summary>
        /// Номер рабочего места ключа.
        /// </summary>
        public string Number => _key.Key?.Workplace;

        public DateTime StopDate => _key.StopDate;

        public List<OptionInfo> Options => _key.Options;

        public IProfile Profile => _key.Profile;

        public KeyInfo ToKey()
        {
            return _key;
        }

        public override string ToString()
        {
            return _key.ToString();
        }
    }
}
