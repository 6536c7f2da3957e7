using System;
using System.Windows;

namespace torveNex.App
{
    public static class Language
    {

        public static void ReadLanguage()
        {
            var properties = typeof(Language).GetProperties(System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public);

            foreach (var p in properties)
            {
                try
                {
                    object value = Application.Current.FindResource(p.Name);
                    if (value != null)
                    {
                        p.SetValue(null, value);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public static string Normal_BS0000 { get; private set; }
        public static string Normal_BS0001 { get; private set; }
        public static string Normal_BS0016 { get; private set; } = "是";
        public static string Normal_BS0017 { get; private set; } = "否";
        public static string Normal_BS0018 { get; private set; } = "确定";
        public static string Normal_BS0019 { get; private set; } = "取消";
        public static string Normal_MS0001  { get; private set; } = "torveNex主线程检测到未处理异常。";
        public static string Normal_MS0002 { get; private set; } = "torveNex进程检测到未处理异常。";
        public static string Normal_MS0003 { get; private set; } = "torveNex后台检测到未处理异常。";
        public static string Normal_MS0004 { get; private set; } = "无法连接到torveNex.Service。";
        public static string Normal_MS0005 { get; private set; } = "torveNex.Service异常。";
        public static string Normal_MS0006 { get; private set; } = "处于全局灯效中，无法进行操作,是否断开全局灯效";
        public static string Normal_MS0007 { get; private set; } = "设置开机自启动异常。";
        public static string Normal_MS0008 { get; private set; } = "设置注册表启动异常。";
        public static string Normal_MS0009 { get; private set; } = "设置计划任务启动异常。";
        public static string Normal_MS0010 { get; private set; } = "矫正成功。";
        public static string Normal_MS0011 { get; private set; } = "正在启动";
        public static string Normal_MS0012 { get; private set; } = "正在初始化";
        public static string Normal_MS0013 { get; private set; } = "启动超时";
        public static string Normal_MS0014 { get; private set; } = "启动异常";
        public static string Normal_MS0015 { get; private set; } = "torveNex.Service启动异常，检测到开启了内存灯光，可能原因是由于内存灯光模块异常导致的，是否尝试关闭加载内存灯光重新启动软件呢？";
        public static string Converter_BS0001 { get; private set; } = "未知";
        public static string Converter_BS0002 { get; private set; } = "CPU频率";
        public static string Converter_BS0003 { get; private set; } = "CPU温度";
        public static string Converter_BS0004 { get; private set; } = "CPU使用率";
        public static string Converter_BS0005 { get; private set; } = "GPU风扇速度";
        public static string Converter_BS0006 { get; private set; } = "GPU频率";
        public static string Converter_BS0007 { get; private set; } = "GPU温度";
        public static string Converter_BS0008 { get; private set; } = "GPU使用率";
        public static string Converter_BS0009 { get; private set; } = "显存频率";
        public static string Converter_BS0010 { get; private set; } = "显存使用率";
        public static string Converter_BS0011 { get; private set; } = "内存频率";
        public static string Converter_BS0012 { get; private set; } = "内存温度";
        public static string Converter_BS0013 { get; private set; } = "内存使用率";
        public static string Converter_BS0014 { get; private set; } = "自定义文字";
        public static string Converter_BS0015 { get; private set; } = "系统时间";
        public static string Converter_BS0016 { get; private set; } = "游戏模式";
        public static string Converter_BS0017 { get; private set; } = "系统信息";
        public static string Converter_BS0018 { get; private set; } = "自定义图片";
        public static string Converter_BS0019 { get; private set; } = "动画";
        public static string Converter_BS0020 { get; private set; } = "背板";
        public static string Converter_BS0021 { get; private set; } = "正面";
        public static string Converter_BS0022 { get; private set; } = "顶端";
        public static string Converter_BS0023 { get; private set; } = "SLI顶端";
        public static string Monitor_BS0000 { get; private set; } = "频率";
        public static string Monitor_BS0001 { get; private set; } = "显存频率";
        public static string Monitor_BS0002 { get; private set; } = "使用率";
        public static string Monitor_BS0003 { get; private set; } = "显存使用率";
        public static string Monitor_BS0004 { get; private set; } = "显存容量使用";
        public static string Monitor_BS0005 { get; private set; } = "温度";
        public static string Monitor_BS0006 { get; private set; } = "核心";
        public static string Monitor_BS0007 { get; private set; } = "风扇";
        public static string Monitor_BS0008 { get; private set; } = "转速";
        public static string Monitor_BS0009 { get; private set; } = "内存使用";
        public static string Monitor_BS0010 { get; private set; } = "等级";
        public static string Monitor_BS0011 { get; private set; } = "功耗";
        public static string Monitor_BS0012 { get; private set; } = "核心电压";
        public static string SystemInfo_BS0009 { get; private set; } = "有线网络接入";
        public static string SystemInfo_BS0010 { get; private set; } = "无线网络接入";
        public static string LCD_MS0001 { get; private set; } = "图片文件不存在";
        public static string LCD_MS0002 { get; private set; } = "参数未验证";
        public static string LCD_MS0003 { get; private set; } = "切换到上传模式失败";
        public static string LCD_MS0004 { get; private set; } = "转换后的图片大小超出最大限制";
        public static string LCD_MS0005 { get; private set; } = "上传失败";
        public static string LCD_MS0006 { get; private set; } = "超时";
        public static string LCD_MS0007 { get; private set; } = "LCD存储空间不够，请先删除部分图片后再试";
        public static string LCD_MS0008 { get; private set; } = "获取LCD内部信息失败";
        public static string LCD_MS0009 { get; private set; } = "存在图片正在上传";
        public static string LCD_MS0010 { get; private set; } = "USB链接失败";
        public static string LCD_MS0011 { get; private set; } = "未知错误";
        public static string LCD_MS0012 { get; private set; } = "NVAPI未初始化";
        public static string LCD_MS0013 { get; private set; } = "无法打开转换后的图片";
        public static string LCD_MS0014 { get; private set; } = "系统异常";
        public static string LCD_MS0015 { get; private set; } = "显卡连接异常";
        public static string LCD_MS0016 { get; private set; } = "转换后的图片太小，禁止上传";
        public static string LCD_MS0017 { get; private set; } = "写入图片到LCD过程中出现异常";
        public static string LCD_MS0018 { get; private set; } = "读取显卡信息出现异常";
        public static string LCD_MS0019 { get; private set; } = "图片数目超过最大限制，请删除部分图片后再试。";
        public static string LCD_MS0020 { get; private set; } = "图片传输失败，请尝试显卡驱动降级。";
        public static string Update_MS0001 { get; private set; } = "更新程序";
        public static string Update_MS0002 { get; private set; } = "启动失败，";
        public static string Update_MS0003 { get; private set; } = "存在新版本，但当前版本不支持更新，请前往官网(";
        public static string Update_MS0004 { get; private set; } = ")下载最新版本。";
        public static string Update_MS0005 { get; private set; } = "当前版本为最新版本。";
        public static string Update_MS0006 { get; private set; } = "服务器内部错误。错误代码：";
        public static string Update_MS0007 { get; private set; } = "未发现指定文件。";
        public static string Update_MS0008 { get; private set; } = "检测到新版本:";
        public static string Update_MS0009 { get; private set; } = "是否更新？";
        public static string Update_MS0010 { get; private set; } = "是否去下载？";
        public static string Update_MS0011 { get; private set; } = "无法访问服务器？";
        public static string LED_BS0012 { get; private set; } = "连接设备";
        public static string LED_BS0033 { get; private set; } = "断开设备";
        public static string UpdateFW_MS0001 { get; private set; } = "非常抱歉，升级失败啦，您可以关机再启动电脑后再次尝试。";
        public static string UpdateFW_MS0002 { get; private set; } = "未发现可更新的设备";
        public static string UpdateFW_MS0003 { get; private set; } = "USB未连接，您可以接上USB线后尝试进行更新操作。";
        public static string UpdateFW_MS0004 { get; private set; } = "检测到";
        public static string UpdateFW_MS0005 { get; private set; } = "固件有新版本：";
        public static string UpdateFW_MS0006 { get; private set; } = "请问是否更新呢？";
        public static string UpdateFW_MS0007 { get; private set; } = "正在检查硬件...";
        public static string UpdateFW_MS0008 { get; private set; } = "正在停止后台服务...";
        public static string UpdateFW_MS0009 { get; private set; } = "未发现LCD设备。";
        public static string UpdateFW_MS0010 { get; private set; } = "正在升级";
        public static string UpdateFW_MS0011 { get; private set; } = "请稍等,升级过程中请不要关闭软件以及断开USB。";
        public static string UpdateFW_MS0012 { get; private set; } = "未发现更新文件，更新失败。";
        public static string UpdateFW_MS0013 { get; private set; }  = "原因：超时";
        public static string UpdateFW_MS0015 { get; private set; } = "升级成功。";
        public static string UpdateFW_MS0016 { get; private set; } = "正在在准备升级...";
        public static string UpdateFW_MS0017 { get; private set; } = "请稍等,升级过程中请不要关闭软件。";
        public static string UpdateFW_MS0018 { get; private set; } = "新增设置静态图片为背景图片的功能。";
        public static string UpdateFW_MS0019 { get; private set; } = "新增单屏幕切换显示时，监控曲线图将不会清空。";
        public static string UpdateFW_MS0020 { get; private set; } = "新增无需连接USB就可以上传图片的功能。";
        public static string UpdateFW_MS0021 { get; private set; } = "失败";
        public static string UpdateFW_MS0022 { get; private set; } = "正在初始化LCD更新组件...";
        public static string SystemInfoView_BS0043 { get; private set; } = "正常";
        public static string SystemInfoView_BS0044 { get; private set; } = "偏高";
        public static string SystemInfoView_BS0045 { get; private set; } = "严重";
        public static string LCD3_BS0023 { get; private set; } = "Without a USB connection the picture may be at most 1 MB.";

        // Gallery, wallpapers, game field, game log and taskbar monitor
        public static string Login_BS0047 { get; private set; } = "请选择图片";
        public static string Background_BS0009 { get; private set; } = "图片不能大于5MB。";
        public static string Background_BS0010 { get; private set; } = "自定义";
        public static string Background_BS0011 { get; private set; } = "默认";
        public static string Background_BS0012 { get; private set; } = "IbyFree";
        public static string Background_BS0013 { get; private set; } = "Luna";
        public static string Background_BS0014 { get; private set; } = "Jiangxing";
        public static string Background_BS0016 { get; private set; } = "未定义";
        public static string Background_BS0017 { get; private set; } = "WuShangWuXing";
        public static string Background_BS0018 { get; private set; } = "所选文件不是图片";
        public static string Background_BS0019 { get; private set; } = "ULTRA";
        public static string Background_BS0020 { get; private set; } = "橘色Meow";
        public static string Background_BS0021 { get; private set; } = "紫色Meow";
        public static string Background_BS0022 { get; private set; } = "该背景为会员专属，开通会员后即可使用。";
        public static string Background_BS0023 { get; private set; } = "请先选择壁纸。";
        public static string Background_BS0024 { get; private set; } = "YinXing";
        public static string Config_BS0009 { get; private set; } = "其他";
        public static string Config_BS0035 { get; private set; } = "请输入配置内容。";
        public static string IridescencePlan_BS0012 { get; private set; } = "上传游戏数据需要先登录。";
        public static string TaskbarMonitor_BS0009 { get; private set; } = "CPU";
        public static string TaskbarMonitor_BS0010 { get; private set; } = "GPU";
        public static string TaskbarMonitor_BS0011 { get; private set; } = "内存";
        public static string TaskbarMonitor_BS0012 { get; private set; } = "网络";
        // account, player club, AI and setting pages
        public static string AIPet_BS0016 { get; private set; } = "今天已经投过票了，请明天再来";
        public static string AI_BS0024 { get; private set; } = "请求失败，请稍后再试";
        public static string AI_BS0025 { get; private set; } = "头像设置成功";
        public static string AI_BS0028 { get; private set; } = "已复制到剪贴板";
        public static string AI_BS0031 { get; private set; } = "请选择模板";
        public static string AI_BS0032 { get; private set; } = "请添加描述";
        public static string AI_BS0033 { get; private set; } = "重试次数过多，请稍后再试";
        public static string AI_BS0035 { get; private set; } = "图片保存失败";
        public static string FeedbackView_BS0010 { get; private set; } = "提交的问题不能为空";
        public static string FeedbackView_BS0011 { get; private set; } = "联系方式不能为空";
        public static string FeedbackView_BS0012 { get; private set; } = "感谢您的支持，问题已提交，我们会尽快解决";
        public static string FeedbackView_BS0013 { get; private set; } = "意见或问题提交失败，请稍后再试";
        public static string Forum_BS0015 { get; private set; } = "标题不能为空";
        public static string Forum_BS0016 { get; private set; } = "内容不能为空";
        public static string Forum_BS0017 { get; private set; } = "发帖成功";
        public static string Forum_BS0019 { get; private set; } = "删除成功";
        public static string Forum_BS0020 { get; private set; } = "回复成功";
        public static string Forum_BS0022 { get; private set; } = "回复内容不能为空";
        public static string Forum_BS0024 { get; private set; } = "图片不能大于5MB";
        public static string Forum_BS0027 { get; private set; } = "最多只能上传9张图片";
        public static string Forum_BS0029 { get; private set; } = "图片内容违规，请更换";
        public static string Forum_BS0030 { get; private set; } = "视频必须小于200MB";
        public static string Intelligent_BS0033 { get; private set; } = "开机卡未连上该Wi-Fi";
        public static string Intelligent_BS0034 { get; private set; } = "Wi-Fi连接失败，请检查密码";
        public static string Intelligent_BS0042 { get; private set; } = "开机卡尚未就绪，请稍后再试";
        public static string Intelligent_BS0043 { get; private set; } = "未找到该Wi-Fi，请重新扫描";
        public static string Intelligent_BS0045 { get; private set; } = "密码不能少于8位";
        public static string Login_BS0018 { get; private set; } = "获取验证码";
        public static string Login_BS0020 { get; private set; } = "后重试";
        public static string Login_BS0024 { get; private set; } = "手机号格式错误";
        public static string Login_BS0025 { get; private set; } = "请输入手机号";
        public static string Login_BS0026 { get; private set; } = "验证码错误";
        public static string Login_BS0029 { get; private set; } = "昵称不能为空";
        public static string Login_BS0031 { get; private set; } = "登录";
        public static string Login_BS0034 { get; private set; } = "验证码已过期";
        public static string Login_BS0036 { get; private set; } = "绑定手机";
        public static string Login_BS0037 { get; private set; } = "绑定微信";
        public static string Login_BS0038 { get; private set; } = "编辑昵称成功";
        public static string Login_BS0039 { get; private set; } = "编辑地址成功";
        public static string Login_BS0040 { get; private set; } = "昵称最大长度为21";
        public static string Login_BS0041 { get; private set; } = "收货地址最大长度为60";
        public static string Login_BS0043 { get; private set; } = "短信已发送，请稍后再试";
        public static string Login_BS0048 { get; private set; } = "所选图片必须小于3MB";
        public static string Login_BS0049 { get; private set; } = "请先登录";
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
        public static string PlayerClub_BS0009 { get; private set; } = "该序列号已被使用";
        public static string PlayerClub_BS0010 { get; private set; } = "未检测到对应的产品，无法解锁";
        public static string PlayerClub_BS0011 { get; private set; } = "解锁失败";
        public static string PlayerClub_BS0013 { get; private set; } = "请输入激活码";
        public static string PlayerClub_BS0014 { get; private set; } = "激活码不存在";
        public static string SNCodeRecord_BS0014 { get; private set; } = "请输入SN码";
        public static string SNCodeRecord_BS0015 { get; private set; } = "请输入校验码";
        public static string SNCodeRecord_BS0016 { get; private set; } = "校验码不能超过10位";
        public static string SNCodeRecord_BS0017 { get; private set; } = "该SN码不存在";
        public static string SNCodeRecord_BS0018 { get; private set; } = "该SN码已被绑定";
        public static string SNCodeRecord_BS0019 { get; private set; } = "SN码必须为15位";
        public static string SNCodeRecord_BS0022 { get; private set; } = "校验码错误";
        public static string SNCodeRecord_BS0024 { get; private set; } = "绑定失败，请稍后再试";
        public static string VIP_BS0029 { get; private set; } = "支付成功";
        public static string Account_BS0001 { get; private set; } = "手机号登录";
        public static string Account_BS0002 { get; private set; } = "微信登录";
        public static string Account_BS0003 { get; private set; } = "邮箱登录";
        public static string Account_BS0004 { get; private set; } = "我已阅读并同意";
        public static string Account_BS0005 { get; private set; } = "用户协议";
        public static string Account_BS0006 { get; private set; } = "已登录";
        public static string Account_BS0007 { get; private set; } = "手机号";
        public static string Account_BS0008 { get; private set; } = "验证码";
        public static string Account_BS0009 { get; private set; } = "邮箱";
        public static string Account_BS0010 { get; private set; } = "密码";
        public static string Account_BS0011 { get; private set; } = "忘记密码";
        public static string Account_BS0012 { get; private set; } = "同意";
        public static string Account_BS0013 { get; private set; } = "不同意";
        public static string Account_BS0014 { get; private set; } = "使用账号服务即表示您同意用户协议与隐私政策。";
        public static string Account_BS0015 { get; private set; } = "正在下载新版本…";
        public static string Account_BS0016 { get; private set; } = "确定";
        public static string Account_BS0017 { get; private set; } = "昵称";
        public static string Account_BS0018 { get; private set; } = "收货地址";
        public static string Account_BS0019 { get; private set; } = "更换头像";
        public static string Account_BS0020 { get; private set; } = "退出登录";
        public static string Account_BS0021 { get; private set; } = "头像";
        public static string Account_BS0022 { get; private set; } = "头像框";
        public static string Account_BS0023 { get; private set; } = "保存";
        public static string Account_BS0024 { get; private set; } = "上传图片";
        public static string Account_BS0025 { get; private set; } = "等级";
    }
}
