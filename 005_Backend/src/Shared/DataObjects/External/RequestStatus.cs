/*
 * Two enums with identical names and values track a request from waiting, through transfer, to
 * finished.
 */
namespace BackendAPI
{
    public enum RequestStatus
    {
        None            = 0,
        Waiting         = 1,
        Connecting      = 2,
        Uploading       = 3,
        Downloading     = 4,
        Finished        = 5,
    }
    public enum InternalRequestStatus
    {
        /// <summary>
        /// Because the values match, a cast between the two enums keeps the same stage.
        /// </summary>
        None            = 0,
        Waiting         = 1,
        Connecting      = 2,
        Uploading       = 3,
        Downloading     = 4,
        Finished        = 5,
    }
}
