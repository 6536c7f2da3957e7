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
            // LCD, power supply, notebook and tool pages (HardwareControl1)
        public static string Normal_BS0035 { get; private set; } = "主板";
        public static string Normal_BS0036 { get; private set; } = "内存";
        public static string Normal_BS0037 { get; private set; } = "固态硬盘";
        public static string Normal_BS0043 { get; private set; } = "显卡";
        public static string Normal_BS0044 { get; private set; } = "笔记本";
        public static string Normal_BS0045 { get; private set; } = "鼠标";
        public static string Normal_BS0046 { get; private set; } = "键盘";
        public static string SNCodeRecord_BS0007 { get; private set; } = "耳机";
        public static string LEDOrder_BS001 { get; private set; } = "控制盒";
        public static string PowerSupply_BS0001 { get; private set; } = "电源";
        public static string NotebookWaterCooling_BS0017 { get; private set; } = "笔记本水冷";
        public static string Login_BS0047 { get; private set; } = "选择图片";
        public static string Login_BS0049 { get; private set; } = "请先登录。";
        public static string LCD4_BS0019 { get; private set; } = "CPU参数";
        public static string LCD4_BS0020 { get; private set; } = "GPU参数";
        public static string LCD4_BS0021 { get; private set; } = "Vulcan动画";
        public static string LCD4_BS0022 { get; private set; } = "Kudan动画";
        public static string LCD4_BS0023 { get; private set; } = "单屏显示";
        public static string LCD4_BS0024 { get; private set; } = "双屏显示";
        public static string LCD4_BS0025 { get; private set; } = "时间";
        public static string LCD4_BS0026 { get; private set; } = "自定义图片";
        public static string LCD4_BS0031 { get; private set; } = "关闭";
        public static string LCD4_BS0039 { get; private set; } = "该图片正在使用，无法删除。";
        public static string LCD4_BS0040 { get; private set; } = "WuShanWuXing动画";
        public static string LCD5_BS0001 { get; private set; } = "CPU多参数";
        public static string LCD5_BS0002 { get; private set; } = "GPU双参数";
        public static string LCD5_BS0018 { get; private set; } = "清理屏幕存储？列表中的图片会保留。";
        public static string LCD4A_MS0001 { get; private set; } = "未找到上传文件。";
        public static string LCD4A_MS0002 { get; private set; } = "上传失败（2）。";
        public static string LCD4A_MS0003 { get; private set; } = "屏幕存储空间不足。";
        public static string LCD4A_MS0004 { get; private set; } = "数据序号错误。";
        public static string LCD4A_MS0005 { get; private set; } = "数据读写错误。";
        public static string LCD4A_MS0006 { get; private set; } = "上传失败（6）。";
        public static string LCD4A_MS0007 { get; private set; } = "数据写入错误。";
        public static string LCD4A_MS0008 { get; private set; } = "序号错误。";
        public static string LCD4A_MS0009 { get; private set; } = "上传失败（9）。";
        public static string LCD4A_MS0010 { get; private set; } = "文件总大小超出限制。";
        public static string LCD4A_MS0011 { get; private set; } = "上传超时或出错。";
        public static string LCD4A_MS0012 { get; private set; } = "设备接口错误。";
        public static string LCDMboard1_BS0001 { get; private set; } = "无";
        public static string LCDMboard1_BS0002 { get; private set; } = "GPU温度";
        public static string LCDMboard1_BS0003 { get; private set; } = "GPU电压";
        public static string LCDMboard1_BS0004 { get; private set; } = "GPU频率";
        public static string LCDMboard1_BS0005 { get; private set; } = "GPU占用";
        public static string LCDMboard1_BS0006 { get; private set; } = "显存占用";
        public static string LCDMboard1_BS0007 { get; private set; } = "显存温度";
        public static string LCDMboard1_BS0008 { get; private set; } = "GPU功耗";
        public static string LCDMboard1_BS0009 { get; private set; } = "GPU风扇1";
        public static string LCDMboard1_BS0010 { get; private set; } = "GPU风扇2";
        public static string LCDMboard1_BS0011 { get; private set; } = "GPU风扇3";
        public static string LCDMboard1_BS0012 { get; private set; } = "GPU风扇4";
        public static string LCDMboard1_BS0013 { get; private set; } = "CPU温度";
        public static string LCDMboard1_BS0014 { get; private set; } = "CPU电压";
        public static string LCDMboard1_BS0015 { get; private set; } = "CPU频率";
        public static string LCDMboard1_BS0016 { get; private set; } = "CPU占用";
        public static string LCDMboard1_BS0017 { get; private set; } = "CPU功耗";
        public static string LCDMboard1_BS0018 { get; private set; } = "内存温度";
        public static string LCDMboard1_BS0019 { get; private set; } = "内存电压";
        public static string LCDMboard1_BS0020 { get; private set; } = "内存频率";
        public static string LCDMboard1_BS0021 { get; private set; } = "内存占用";
        public static string LCDMboard1_BS0034 { get; private set; } = "开机动画";
        public static string LCDMboard1_BS0035 { get; private set; } = "像素两分屏";
        public static string LCDMboard1_BS0036 { get; private set; } = "游戏两分屏";
        public static string LCDMboard1_BS0037 { get; private set; } = "像素主题";
        public static string LCDMboard1_BS0038 { get; private set; } = "游戏主题";
        public static string LCDMboard1_BS0039 { get; private set; } = "我的图片";
        public static string LCDMboard1_BS0044 { get; private set; } = "两分屏的两项数据不能相同。";
            public static string PowerSupply_BS0009 { get; private set; } = "清灰";
        public static string PowerSupply_BS0010 { get; private set; } = "自动";
        public static string PowerSupply_BS0011 { get; private set; } = "超频";
        public static string PowerSupply_BS0012 { get; private set; } = "自定义";
        public static string PowerSupply_BS0013 { get; private set; } = "静音";
        public static string PowerSupply_BS0023 { get; private set; } = "80 PLUS 铜牌";
        public static string PowerSupply_BS0024 { get; private set; } = "80 PLUS 银牌";
        public static string PowerSupply_BS0025 { get; private set; } = "80 PLUS 金牌";
        public static string PowerSupply_BS0026 { get; private set; } = "80 PLUS 白金";
        public static string PowerSupply_BS0027 { get; private set; } = "80 PLUS 钛金";
        public static string PowerSupply_BS0028 { get; private set; } = "默认";
            public static string NoteBook_Garnelia_BS0028 { get; private set; } = "切换显卡模式需要重启电脑，是否继续？";
        public static string NoteBook_Garnelia_BS0052 { get; private set; } = "切换独显直连需要重启电脑，是否继续？";
        public static string NotebookWaterCooling_BS0015 { get; private set; } = "水冷流量异常，已断开连接并将重新连接。";
        public static string NotebookWaterCooling_BS0016 { get; private set; } = "水冷流量仍然异常，已断开连接，请检查水冷设备。";
            public static string AIComputing_BS0012 { get; private set; } = "未检测到支持CUDA的显卡，无法测试算力。";
        public static string AIComputing_BS0013 { get; private set; } = "显卡初始化失败，无法测试算力。";
        public static string AIComputing_BS0014 { get; private set; } = "算力测试失败，请稍后重试。";
        public static string AIComputing_BS0015 { get; private set; } = "AI入门";
        public static string AIComputing_BS0016 { get; private set; } = "AI进阶";
        public static string AIComputing_BS0017 { get; private set; } = "AI高手";
        public static string AIComputing_BS0018 { get; private set; } = "未测试";
        public static string AmdX3dCCD_BS0020 { get; private set; } = "全部核心";
        public static string AmdX3dCCD_BS0021 { get; private set; } = "已将白名单进程绑定到3D缓存CCD。";
        public static string AmdX3dCCD_BS0022 { get; private set; } = "已解除白名单进程的CCD绑定。";
    }
}
