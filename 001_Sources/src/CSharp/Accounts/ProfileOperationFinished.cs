/*
 * Callback that reports success, the backend request and the affected profile ID.
 */
namespace Accounts
{
    using BackendAPI;

    public delegate void ProfileOperationFinished(bool successful, APIRequest request, int profileID);
}
