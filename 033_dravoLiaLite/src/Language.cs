/*
 * Holds every localized UI text as a static string with a Chinese default, and refreshes them from
 * the application's merged resource dictionaries. ReadLanguage walks the properties by reflection
 * and uses each property name as the resource key, so a name and its key in the language
 * dictionaries must match exactly. LanguageManager calls ReadLanguage right after it swaps the
 * language dictionary and then announces the change, so readers should fetch a text when they use
 * it rather than keep a copy.
 */
using System.Reflection;
using System.Windows;

namespace dravoLia.Lite
{
    public static class Language
    {
        /// <summary>
        /// A key that is missing, or whose resource cannot be assigned, leaves the property at its
        /// current value. A failed lookup never stops the loop, so the other texts still update.
        /// </summary>
        public static void ReadLanguage()
        {
            // Only public static properties are picked up, and the private setters do not block
            // SetValue, because reflection calls the setter directly. A text added as a field
            // instead of a property would be left out of every refresh.
            PropertyInfo[] pi_s = typeof(Language).GetProperties(BindingFlags.Public | BindingFlags.Static);
            foreach (PropertyInfo pi in pi_s)
            {
                // Each property is tried on its own, so one bad entry cannot abort the pass. No
                // change notification is raised, so the event that LanguageManager publishes
                // afterwards is the only signal that the texts moved.
                try
                {
                    // FindResource throws when the key is absent from all application resources,
                    // and the empty catch below turns that into a silent skip.
                    object resource = Application.Current.FindResource(pi.Name);
                    if (resource != null)
                    {
                        // The target is null because the properties are static. A resource that is
                        // not a string makes SetValue throw, and the same catch absorbs that.
                        pi.SetValue(null, resource);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }


        //固件升级
        public static string UpdateFW_MS0001 { get; private set; } = "非常抱歉，升级失败啦，您可以关机再启动电脑后再次尝试。";
        public static string UpdateFW_MS0002 { get; private set; } = "未发现可更新的设备";
        public static string UpdateFW_MS0003 { get; private set; } = "USB未连接，您可以接上USB线后尝试进行更新操作。";
        /// <summary>
        /// This default and the next two are pieces of one sentence around a device name and a
        /// version, so their translations have to join the same way.
        /// </summary>
        public static string UpdateFW_MS0004 { get; private set; } = "检测到";
        public static string UpdateFW_MS0005 { get; private set; } = "固件有新版本：";
        public static string UpdateFW_MS0006 { get; private set; } = "请问是否更新呢？";
        public static string UpdateFW_MS0007 { get; private set; } = "正在检查硬件...";
        public static string UpdateFW_MS0008 { get; private set; } = "正在停止后台服务...";
        public static string UpdateFW_MS0009 { get; private set; } = "未发现LCD设备。";
        public static string UpdateFW_MS0010 { get; private set; } = "正在升级";
        public static string UpdateFW_MS0011 { get; private set; } = "请稍等,升级过程中请不要关闭软件以及断开USB。";
        public static string UpdateFW_MS0012 { get; private set; } = "未发现更新文件，更新失败。";
        public static string UpdateFW_MS0013 { get; private set; } = "原因：超时";
        public static string UpdateFW_MS0015 { get; private set; } = "升级成功。";
        public static string UpdateFW_MS0016 { get; private set; } = "正在在准备升级...";
        public static string UpdateFW_MS0017 { get; private set; } = "请稍等,升级过程中请不要关闭软件。";
        public static string UpdateFW_MS0018 { get; private set; } = "新增设置静态图片为背景图片的功能。";
        public static string UpdateFW_MS0019 { get; private set; } = "新增单屏幕切换显示时，监控曲线图将不会清空。";
        public static string UpdateFW_MS0020 { get; private set; } = "新增无需连接USB就可以上传图片的功能。";
        public static string UpdateFW_MS0021 { get; private set; } = "失败";
        public static string UpdateFW_MS0022 { get; private set; } = "正在初始化LCD更新组件...";

        //常规
        public static string Normal_MS0004 { get; private set; } = "无法连接到torveNex.Service。";
        /// <summary>
        /// These texts report failures in reaching the background service and in setting up start
        /// at logon, either through the registry or through a scheduled task.
        /// </summary>
        public static string Normal_MS0005 { get; private set; } = "torveNex.Service异常。";
        public static string Normal_MS0007 { get; private set; } = "设置开机自启动异常。";
        public static string Normal_MS0008 { get; private set; } = "设置注册表启动异常。";
        public static string Normal_MS0009 { get; private set; } = "设置计划任务启动异常。";

        //更新
        public static string Update_MS0014 { get; private set; } = "内存LED修复完毕，需要关闭计算机生效，是否立刻关机？";
        /// <summary>
        /// These Setting_ keys sit in the update group but keep their own prefix. The prefix is
        /// part of the resource key, so moving them between groups is harmless, while renaming them
        /// is not.
        /// </summary>
        public static string Setting_BS0037 { get; private set; } = "torveNex环境修复失败";
        public static string Setting_BS0038 { get; private set; } = "torveNex环境修复成功";
        public static string Update_MS0001 { get; private set; } = "更新程序";
        public static string Update_MS0002 { get; private set; } = "启动失败，";
        /// <summary>
        /// Update_MS0003 opens a parenthesis that Update_MS0004 closes, so the two wrap an address
        /// placed between them and must be translated as a pair.
        /// </summary>
        public static string Update_MS0003 { get; private set; } = "存在新版本，但当前版本不支持更新，请前往官网(";
        public static string Update_MS0004 { get; private set; } = ")下载最新版本。";
        public static string Update_MS0005 { get; private set; } = "当前版本为最新版本。";
        /// <summary>
        /// Ends in a colon, so an error code follows it.
        /// </summary>
        public static string Update_MS0006 { get; private set; } = "服务器内部错误。错误代码：";
        public static string Update_MS0007 { get; private set; } = "未发现指定文件。";
        public static string Update_MS0008 { get; private set; } = "检测到新版本：";
        public static string Update_MS0009 { get; private set; } = "是否更新？";
        public static string Update_MS0010 { get; private set; } = "是否去下载？";
        public static string Update_MS0011 { get; private set; } = "无法访问服务器？";


        //反馈
        public static string FeedbackView_BS0010 { get; private set; } = "提交的问题不能为空";
        public static string FeedbackView_BS0011 { get; private set; } = "联系方式不能为空";
        public static string FeedbackView_BS0012 { get; private set; } = "感谢您对iGame Center的支持，问题已完成提交，我们会尽快解决";
        public static string FeedbackView_BS0013 { get; private set; } = "意见或问题提交失败，请稍后再试";

        //登陆注册
        public static string Login_BS0018 { get; private set; } = "获取验证码";
        /// <summary>
        /// Starts mid-sentence, as the tail of a wait time placed before it.
        /// </summary>
        public static string Login_BS0020 { get; private set; } = "后重试";
        public static string Login_BS0024 { get; private set; } = "手机号格式错误";
        public static string Login_BS0025 { get; private set; } = "请输入手机号";
        public static string Login_BS0026 { get; private set; } = "验证码错误";
        public static string Login_BS0029 { get; private set; } = "昵称不能为空";
        public static string Login_BS0031 { get; private set; } = "登录";
        /// <summary>
        /// Login_BS0034 and Login_BS0068 carry the same default text under different keys. Each key
        /// is looked up separately, so a dictionary must supply both.
        /// </summary>
        public static string Login_BS0034 { get; private set; } = "验证码已过期";
        public static string Login_BS0036 { get; private set; } = "绑定手机";
        public static string Login_BS0037 { get; private set; } = "绑定微信";
        public static string Login_BS0038 { get; private set; } = "编辑昵称成功";
        public static string Login_BS0039 { get; private set; } = "编辑地址成功";
        /// <summary>
        /// The limits quoted in the login defaults (nickname 21, address 60, password 6 to 13,
        /// image under 3 MB, lockout 12 hours) are plain wording. Any change to the real limits
        /// needs these texts and every language dictionary updated too.
        /// </summary>
        public static string Login_BS0040 { get; private set; } = "昵称最大长度为21";
        public static string Login_BS0041 { get; private set; } = "收货地址最大长度为60";
        public static string Login_BS0042 { get; private set; } = "收货地址不能为空";
        public static string Login_BS0043 { get; private set; } = "短信已发送，请稍后再试";
        public static string Login_BS0047 { get; private set; } = "请选择图片";
        public static string Login_BS0048 { get; private set; } = "所选图片必须小于3MB";
        public static string Login_BS0055 { get; private set; } = "注册";
        public static string Login_BS0057 { get; private set; } = "邮箱不能为空";
        public static string Login_BS0058 { get; private set; } = "邮箱格式不正确";
        public static string Login_BS0060 { get; private set; } = "密码不能为空";
        public static string Login_BS0061 { get; private set; } = "密码位数不能小于6位，大于13位";
        public static string Login_BS0062 { get; private set; } = "账号或密码错误";
        public static string Login_BS0063 { get; private set; } = "登录次数过多，账号已被锁定，请12小时后再试";
        public static string Login_BS0064 { get; private set; } = "密码重置";
        public static string Login_BS0065 { get; private set; } = "验证码不能为空";
        public static string Login_BS0066 { get; private set; } = "该邮箱号已被注册";
        public static string Login_BS0067 { get; private set; } = "密码重置成功";
        public static string Login_BS0068 { get; private set; } = "验证码已过期";
        public static string Login_BS0069 { get; private set; } = "邮箱已发送,请勿重新发送";
        public static string Login_BS0071 { get; private set; } = "邮箱不能绑定微信";


        //主界面
        public static string MainView_BS0006 { get; private set; } = "小萌新";
        public static string MainView_BS00012 { get; private set; } = "游客";


        #region 系统信息

        //CPU
        public static string SystemInfoView_BS0005 { get; private set; } = "CPU";

        //Board
        public static string SystemInfoView_BS0011 { get; private set; } = "Board";

        //GPU
        public static string SystemInfoView_BS0014 { get; private set; } = "GPU";

        //Mem
        public static string SystemInfoView_BS0016 { get; private set; } = "Mem";

        //内存
        public static string SystemInfoView_BS0017 { get; private set; } = "Memory";

        //硬盘
        public static string SystemInfoView_BS0020 { get; private set; } = "Disk";

        #endregion

        //耳机
        public static string SystemInfoView_BS0029 { get; private set; } = "未插入iGame系列耳机";
        /// <summary>
        /// Unlike the system info labels above, the device texts keep Chinese defaults, so they
        /// stay Chinese whenever the active dictionary lacks their keys.
        /// </summary>
        public static string SystemInfoView_BS0042 { get; private set; } = "nordeTia DNA 系列耳机";

        //键盘
        public static string SystemInfoView_BS0039 { get; private set; } = "未插入iGame系列键盘";
        public static string SystemInfoView_BS0043 { get; private set; } = "nordeTia 键盘";

        //风扇
        public static string MBoardFan_BS0018 { get; private set; } = "风扇应用成功";
        public static string MBoardFan_BS0019 { get; private set; } = "已切换BIOS风扇设置，重启电脑后将生效";
        /// <summary>
        /// The note in parentheses names the held SMBus mutex as the cause. This text and the next
        /// describe that same cause for two different empty results, the fan list and the speed
        /// mode.
        /// </summary>
        public static string MBoardFan_BS0024 { get; private set; } = "风扇数据初始化失败，风扇列表为空（SMBus互斥锁被占用）";
        public static string MBoardFan_BS0025 { get; private set; } = "风扇数据初始化失败，转速模式为空（SMBus互斥锁被占用）";
        public static string MBoardFan_BS0026 { get; private set; } = "已切换torveNex风扇设置";

        //耳机Earphone
        public static string Earphone_BS0011 { get; private set; } = "闪烁";
        public static string Earphone_BS0025 { get; private set; } = "垂直彩虹";

        #region OSD

        /// <summary>
        /// The overlay labels are single terms such as frequency, usage, temperature, core and fan,
        /// rather than sentences like the messages above.
        /// </summary>
        public static string OSD_BS0000 { get; private set; } = "频率";
        public static string OSD_BS0001 { get; private set; } = "显存频率";
        public static string OSD_BS0002 { get; private set; } = "使用率";
        public static string OSD_BS0003 { get; private set; } = "显存使用率";
        public static string OSD_BS0004 { get; private set; } = "显存容量使用";
        public static string OSD_BS0005 { get; private set; } = "温度";
        public static string OSD_BS0006 { get; private set; } = "核心";
        public static string OSD_BS0007 { get; private set; } = "风扇";
        public static string OSD_BS0008 { get; private set; } = "转速";
        public static string OSD_BS0009 { get; private set; } = "内存使用";
        public static string OSD_BS0010 { get; private set; } = "等级";
        public static string OSD_BS0011 { get; private set; } = "功耗";
        public static string OSD_BS0012 { get; private set; } = "核心电压";
        public static string OSD_BS0013 { get; private set; } = "主板";


        #endregion

        //LCD
        public static string LCD_BS0001 { get; private set; } = "未知";
        /// <summary>
        /// LCD_BS0001 is the text for an unknown item. Each of the others names one sensor reading
        /// of the CPU, GPU, video memory or memory, or the system time.
        /// </summary>
        public static string LCD_BS0002 { get; private set; } = "CPU频率";
        public static string LCD_BS0003 { get; private set; } = "CPU温度";
        public static string LCD_BS0004 { get; private set; } = "CPU使用率";
        public static string LCD_BS0005 { get; private set; } = "GPU风扇速度";
        public static string LCD_BS0006 { get; private set; } = "GPU频率";
        public static string LCD_BS0007 { get; private set; } = "GPU温度";
        public static string LCD_BS0008 { get; private set; } = "GPU使用率";
        public static string LCD_BS0009 { get; private set; } = "显存频率";
        public static string LCD_BS0010 { get; private set; } = "显存使用率";
        public static string LCD_BS0011 { get; private set; } = "内存频率";
        public static string LCD_BS0012 { get; private set; } = "内存温度";
        public static string LCD_BS0013 { get; private set; } = "内存使用率";
        public static string LCD_BS0019 { get; private set; } = "系统时间";
        public static string LCD_BS0024 { get; private set; } = "CPU风扇速度";

        //LCD4
        public static string LCD4_BS0019 { get; private set; } = "CPU专注";
        /// <summary>
        /// The LCD4 texts name the display modes and the errors of the custom-image path, including
        /// a missing conversion tool and an image still in use by the slideshow.
        /// </summary>
        public static string LCD4_BS0020 { get; private set; } = "GPU专注";
        public static string LCD4_BS0021 { get; private set; } = "Vulcan模式";
        public static string LCD4_BS0022 { get; private set; } = "Kudan模式";
        public static string LCD4_BS0023 { get; private set; } = "全屏监控";
        public static string LCD4_BS0024 { get; private set; } = "双屏监控";
        public static string LCD4_BS0025 { get; private set; } = "时间模式";
        public static string LCD4_BS0026 { get; private set; } = "自定义图片";
        public static string LCD4_BS0031 { get; private set; } = "自定义模式";
        public static string LCD4_BS0036 { get; private set; } = "图片转换工具缺失";
        public static string LCD4_BS0037 { get; private set; } = "图片转换失败";
        public static string LCD4_BS0039 { get; private set; } = "轮播正在使用中，请先移除";

        public static string Hardware_BS0003 { get; private set; } = "耳机";
        public static string Hardware_BS0004 { get; private set; } = "显卡";

        /// <summary>
        /// These labels end in a colon, and the reading follows them.
        /// </summary>
        public static string Monitor_BS0110 { get; private set; } = "处理器:";
        public static string Monitor_BS0111 { get; private set; } = "显卡:";
        public static string Monitor_BS0112 { get; private set; } = "内存:";
        public static string Monitor_BS0113 { get; private set; } = "网络:";

        #region 托盘栏

        /// <summary>
        /// Tray menu texts. Like every entry here, they change only when ReadLanguage runs, so a
        /// menu built earlier keeps the old words.
        /// </summary>
        public static string Shell_BS0000 { get; private set; } = "退出";
        public static string Shell_BS0001 { get; private set; } = "打开";

        #endregion
    }
}
