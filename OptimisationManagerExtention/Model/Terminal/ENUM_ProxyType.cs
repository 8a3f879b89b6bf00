/*
 * Proxy types with implicit values 0 to 2 in declaration order.
 */
namespace OptimisationManagerExtention.Model.Terminal
{
    enum ENUM_ProxyType
    {
        SOCKS4, SOCKS5, HTTP
    }
}
