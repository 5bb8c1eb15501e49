namespace ZalveLix.ViewModels
{
    /// <summary>
    /// 登录参数
    /// </summary>
    public class LoginData
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// UUID
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// 硬盘名称
        /// </summary>
        public string diskName { get; set; }
        /// <summary>
        /// 反编译
        /// </summary>
        public string localCheck { get; set; }
        /// <summary>
        /// 客户端ID
        /// </summary>
        public string client { get; set; }
        /// <summary>
        /// IP地址
        /// </summary>
        public string ipAddr { get; set; }
        /// <summary>
        /// 注册时间
        /// </summary>
        public string registerTime { get; set; }
        /// <summary>
        /// 检验类型
        /// </summary>
        public string newDeviceCheckType { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string checkCode { get; set; }
    }
}
