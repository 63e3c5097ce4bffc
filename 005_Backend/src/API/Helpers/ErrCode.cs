public enum ErrCode {
    // Generic system errors
    NONE                                = 0,
    UNKNOWN                             = 1,

    // HTTP based errors: The status codes are essentially the same as in HTTP

    // Successful 2xx
    HTTP_OK                             = 200, /* Standard response for successful HTTP requests.
                                                * The actual response will depend on the
                                                * request method used. In a GET request,
                                                * the response will contain an entity
                                                *corresponding to the requested resource.
                                                * In a POST request, the response will
                                                * contain an entity describing or
                                                * containing the result of the action.
                                                */
    HTTP_CREATED                        = 201, /* The request has been fulfilled, resulting in
                                                * the creation of a new resource.
                                                */
    HTTP_ACCEPTED                       = 202, /* The request has been accepted for processing,
                                                * but the processing has not been completed.
                                                * The request might or might not eventually
                                                * be acted upon, as it might be disallowed
                                                * when processing actually takes place.
                                                */
    HTTP_NON_AUTHORITATIVE_INFORMATION  = 203, /* The server successfully processed the request,
                                                * but is returning information that may be from
                                                * another source.
                                                */
    HTTP_NO_CONTENT                     = 204, /* Indicates that the request has succeeded,
                                                * but that the client doesn't need to navigate away
                                                * from its current page.
                                                */
    HTTP_RESET_CONTENT                  = 205, /* This code is the opposite of 204. It tells
                                                * the client that it should reset (not reload) the current resource.
                                                */
    HTTP_PARTIAL_CONTENT                = 206, /* In response to a Range header field,
                                                * this code represents that the server
                                                * has fulfilled the partial GET request
                                                * for the resource.
                                                */

    // Redirection 3xx
    HTTP_MULTIPLE_CHOICES               = 300, /* The server couldn't specify the requested resource
                                                * because it had multiple representations.
                                                */
    HTTP_MOVED_PERMANENTLY              = 301, /* You should update your links and use
                                                * the new URL in the future.
                                                */
    HTTP_FOUND                          = 302, /* This is actually the status code you should be
                                                * most concerned with, since it specifies that
                                                * the resource you’re trying to get to has temporarily
                                                * moved and you should perform the request to the new
                                                * location. Otherwise, this will behave as would 301
                                                Moved permanently
                                                */
    HTTP_NOT_MODIFIED                   = 304, /* In response to a conditional GET request asking a URL
                                                * for resources that have changed since the last access,
                                                * the server tells the client that the entity
                                                * has not been modified.
                                                */
    HTTP_USE_PROXY                      = 305, /* In order to access the requested page, proxy must be used */
    HTTP_TEMPORARY_REDIRECT             = 307, /* (Since HTTP/1.1) Indicates that the requested page
                                                * has temporarily moved to a different URI.
                                                */

    // Client error 4xx
    HTTP_BAD_REQUEST                    = 400, /* This code tells you that the web server couldn't
                                                * understand the request due to bad syntax.
                                                */
    HTTP_UNAUTHORIZED                   = 401, /* This status code is important because it means that
                                                * the client is not authenticated, meaning they don’t
                                                * have the proper credentials in order to view the
                                                * requested page. This is the error that you can
                                                * generally expect when you get to a login page
                                                * and provide the wrong credentials.
                                                */
    HTTP_FORBIDDEN                      = 403, /* This status code means that the requested page is
                                                * forbidden. Usually, you will get this forbidden error
                                                * when the webmaster has specifically denied access
                                                * to the requested file (based on your user account).
                                                */
    HTTP_NOT_FOUND                      = 404, /* This is the code you’ll always see when you navigate
                                                * to a page that is no longer available on the server,
                                                * which happens most frequently
                                                * due to broken/rotten links.
                                                */
    HTTP_METHOD_NOT_ALLOWED             = 405, /* This error indicates that the requested method
                                                * (POST, GET, PUT, DELETE) is not allowed to be used
                                                * for the requested resource.
                                                */
    HTTP_NOT_ACCEPTABLE                 = 406, /* This code signifies that the resource requested
                                                * cannot be provided according to the data in the
                                                * Accept headers sent in the request.
                                                */
    HTTP_PROXY_AUTHENTICATION_REQUIRED  = 407, /* This status code means that your user
                                                * (or the program you’re using) must authenticate
                                                * with a proxy server, but they haven’t yet.
                                                */
    HTTP_REQUEST_TIMEOUT                = 408, /* This code tells you that because the client
                                                * took too long to send its request, the server
                                                * decided to cancel the request.
                                                */
    HTTP_CONFLICT                       = 409, /* This status code typically occurs when you can’t
                                                * perform a PUT request because of version control,
                                                * such as if you are trying
                                                * to upload an older version of a file that is newer
                                                * on the web server.
                                                */
    HTTP_GONE                           = 410, /* This code tells you that the requested page
                                                * is no longer available. and will not be available
                                                * for clients.
                                                */
    HTTP_LENGTH_REQUIRED                = 411, /* The web server requires a Content-Length header
                                                * to be used when you are performing a POST or PUT
                                                * containing a request body.
*/
    HTTP_PRECONDITION_FAILED            = 412, /* The HTTP client has specified preconditions in its
                                                * headers which the server does not meet.
                                                */
    HTTP_REQUEST_ENTITY_TOO_LARGE       = 413, /* This code tells you that the server is refusing
                                                * to process your request because of the size
                                                * of the request you are sending.
                                                */
    HTTP_REQUEST_URI_TOO_LONG           = 414, /* This code tells you that the server is refusing
                                                * to service your request because the resource
                                                * identifier is too long. This typically only ever
                                                * occurs when you try to convert a POST request
                                                * into a GET request with long query information.
                                                */
    HTTP_UNSUPPORTED_MEDIA_TYPE         = 415, /* This means that the server doesn’t implement
                                                * the type of method and media combination that
                                                * you are trying to request. For example,
                                                * if you were calling a web service via POST
                                                * and the web service didn’t support POST,
                                                * or wasn’t configured to accept certain types
                                                * of POST data, you’d often get this response.
                                                */
    HTTP_REQUESTED_RANGE_NOT_SATISFIABLE= 416, /* This means that the range of data you requested
                                                * is not able to be provided. For example,
                                                * if you requested part of a file that is larger
                                                * than the current size of the file you are requesting.
                                                */
    HTTP_EXPECTATION_FAILED             = 417, /* This code tells you that the server cannot comply
                                                * with an Expect request header.
                                                */
    

    // Server error 5xx
    HTTP_INTERNAL_SERVER_ERROR          = 500, /* This code tells you that something bad happened
                                                * on the web server at the time you made the request.
                                                */
    HTTP_NOT_IMPLEMENTED                = 501, /* The http method is not supported on the server. */
    HTTP_BAD_GATEWAY                    = 502, /* This is an interesting error because what it means
                                                * is that the web server you are requesting a page from
                                                * was itself acting as a go-between and it received a bad
                                                * response from the remote source. In the old days,
                                                * this was common with Gopher spaces (not web access).
                                                * Nowadays, its just a 'general error' code that a web
                                                * server may issue when it finds issues accessing the
                                                * resource you requested.
                                                */
    HTTP_SERVICE_UNAVAILABLE            = 503, /* This means that the web server is either overloaded
                                                * or under maintenance, and it cannot service your
                                                * request. Generally, you’ll see this response to a
                                                * request when the web server has reached its limit
                                                * of incoming requests and it is just too busy to
                                                * handle any more. It tells you that since it isn’t
                                                * a permanent condition that you can try again soon.
                                                */
    HTTP_GATEWAY_TIMEOUT                = 504, /* This means that the web server was acting as a
                                                * “go-between” and it never received a response
                                                * from the backend source that the web server
                                                * needs in order to fulfill your request.
                                                * Most likely, the backend source wasn’t responding
                                                * because it was overloaded.
                                                */
    HTTP_HTTP_VERSION_NOT_SUPPORTED     = 505, /* This code is basically telling you the version of
                                                * HTTP that is being used to make your request is not
                                                * supported on the web server.
                                                */

    // Core errors: Malformed packets, unknown message types, etc.
    SYS_PARAMS_NOT_ENOUGH               = 1001, /* Parameters not enough */
    SYS_MSG_TYPE_INVALID                = 1002, /* Invalid message type */
    SYS_ERR_CODE_INVALID                = 1003, /* Invalid error code */

    // Application information errors
    APP_REQUIRED                        = 1101, /* Missing application info */
    APP_VERSION_REQUIRED                = 1102, /* Missing application version info */
    APP_NOT_SUPPORTED                   = 1103, /* The application is not supported or not authorised */
    APP_VERSION_TOO_OLD                 = 1104, /* The application version is too old. Appstore or 
                                                 * whatever should post direct download link.
                                                 */
    APP_VERSION_TOO_NEW                 = 1105, /* The application must have replaced itself. The version
                                                 * is too new and not recognised.
                                                 */

    // Authentication errors
    AUTH_REQUEST_EXPIRED                = 1201, /* Requested authentication is too old. */
    AUTH_INVALID                        = 1202, /* Authorization header missing or is not valid. */

    // Account errors
    ACCOUNT_EMAIL_INVALID               = 1301, /* The specified account email is invalid. */
    ACCOUNT_PASSWD_INVALID              = 1302, /* The specified account password is invalid. */
    ACCOUNT_GET_GEO_INFO_FAILED         = 1303, /* Failed to determine geographical information */

    // API logging errors
    LOGS_PUT_ITEM_FAILED                = 1401, /* Failed to log put request. */

    END                                 = 9999,
}
