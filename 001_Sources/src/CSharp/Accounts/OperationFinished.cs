/*
 * Callback that reports success, the backend request involved and a message.
 */
namespace Accounts
{
    using BackendAPI;

    public delegate void OperationFinished(bool successful, APIRequest request, string message);
}
