/*
 * Request methods for network tasks: POST 0, GET 1, PUT 2.
 */
namespace Hotfix.NetWork
{
    public enum HttpTaskMethod
    {
        POST, GET, PUT
    }
}
