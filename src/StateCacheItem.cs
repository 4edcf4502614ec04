using Microsoft.AspNetCore.Authentication;

namespace IxvoLio.Abp.IdentityServer
{
    /// <summary>
    /// 认证后返回的客户端状态
    /// 因为微信登录回调会丢失session，所以使用缓存
    /// </summary>
    public class StateCacheItem
    {
        /// <summary>
        /// 微信缓存状态标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 微信缓存状态
        /// </summary>
        public AuthenticationProperties Data { get; set; }
    }
}
