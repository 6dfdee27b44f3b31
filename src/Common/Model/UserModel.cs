using Common.Enum;
using StandardHelper.Enum;

namespace Common.Model
{
    public class UserModel : Models
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public UserLevel UserLevel { get; set; }

        /// <summary>
        /// The level as the users grid shows it.
        /// </summary>
        public string _UserLevelLocal
        {
            get { return UserLevel.ToString(); }
        }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Cell { get; set; }

        public string Email { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// The largest discount an operator may give, or null for no limit.
        /// </summary>
        public double? MaxDiscountOperator { get; set; }

        public double? MaxIncrementOperator { get; set; }

        public CashPriviledge CashPriviledges { get; set; }
    }
}
