/*
 * Contract for checking whether stored auto-login data is usable, and for authenticating with it.
 */
namespace Accounts
{
    using BackendAPI;

    public interface IAutoLoginImplementation
    {
        bool CanAutoLogin(AutoLoginInformation autoLogin);

        void Authenticate(AutoLoginInformation autoLogin, OperationFinished onFinished);
    }
}
