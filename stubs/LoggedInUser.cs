// Stand-in for loginManagerCore.LoggedInUser of the larger program: only the fields that
// LoginMgrUtils.copyLoginResponse reads.
namespace loginManagerCore
{
    public class LoggedInUser
    {
        public string strUserName;
        public string strUserFirstName;
        public string strUserLastName;
        public string strUserRowId;
        public string strADAliasName;
    }
}
