/*
 * Handles incoming Response messages and answers through the SocketClient given to the
 * constructor: AdventureFlow runs a hurdle-based adventure chat, and UserMessageFlow answers a
 * PC-status analysis, an adventure summary, fixed questions and free chat. Adventure state
 * (logged-in user, hurdle list and values, selected hurdle, adventure session id, chat history)
 * lives in ConstConfig, so it outlasts single calls; the minute counter and its timer live in this
 * instance. An adventure needs its steps in order: a pass-option message picks a hurdle, the start
 * message 开始冒险 starts the timer and the first chat turn, challenge messages continue until the
 * answer reports success or failure, and an outgoing message saves and closes. Replies are wrapped
 * by three Send helpers that differ only in action and payload.
 */
using iGCExtendsAPI.Dto;
using torveNex.DB;
using torveNex.DB.Model;
using torveNex.DB.SQLite;
using torveNex.Utils;
using torveNex.Web.nordeTiaServer;
using iGCExtendsAPI.Socket;
using iGCExtendsModels;
using iGCExtendsModels.VPet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace iGCExtendsAPI.Manage
{
    /// <summary>
    /// 业务处理
    /// </summary>
    public class Manage
    {
        /// <summary>
        /// 电脑数据类型
        /// </summary>
        private enum ComputerDataType
        {
            /// <summary>
            /// 数据权限不足
            /// </summary>
            DataDeficiencies = 0,
            /// <summary>
            /// CPU满负载
            /// </summary>
            CPULoad = 1,
            /// <summary>
            /// GPU满负载
            /// </summary>
            GPULoad = 2,
            /// <summary>
            /// CPU高温
            /// </summary>
            CPUTem = 3,
            /// <summary>
            /// GPU高温
            /// </summary>
            GPUTem = 4,
            /// <summary>
            /// 内存满负载
            /// </summary>
            RAM = 5,
            /// <summary>
            /// 无
            /// </summary>
            None = 6
        }

        /// <summary>
        /// iGCExtendsAPI 客户端
        /// </summary>
        private SocketClient SocketClient;

        /// <summary>
        /// 唯一Id
        /// </summary>
        private string UniqueId;

        /// <summary>
        /// SessionId
        /// </summary>
        private string SessionId;

        /// <summary>
        /// 对话回答
        /// </summary>
        private Dictionary<string, string> Contents = new Dictionary<string, string>()
        {
             {"你是谁?","我是柒小希，来自赛博城的领航者，叫我小希就好啦"},
             {"领航者是什么?","负责接收探测器发回的信号，并通过试炼解读其中的信息，这就是领航者！"},
             {"你怎么成为领航者的?","遇到了i宝之后这样这样，那样那样，就成了领航者啦！"},
             {"喜欢吃什么?","各种各样的粤菜！......还有好吃的甜品"},
             {"有什么爱好?","汉服！还有吃各种各样好吃的"}
        };

        /// <summary>
        /// 定时器
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// 时间
        /// </summary>
        private int time = 0;

        /// <summary>
        /// HttpClient
        /// </summary>
        private iGCHttpClient iGCHttpClient;

        /// <summary>
        /// Stores the socket that every Send helper writes to and creates one HTTP client for all
        /// back-end calls made by this instance; the everyday-chat session id is new for each
        /// instance.
        /// </summary>
        public Manage(SocketClient SocketClient)
        {
            this.SocketClient = SocketClient;

            //获取唯一Id与platForm(唯一Id在第一次登录后确定不再改变)
            string machineCode = ComputerHelper.GetMachineCode();
            // UniqueId stays null when the machine code is blank or whitespace, because the hash
            // is only taken for a non-blank code.
            if (!string.IsNullOrWhiteSpace(machineCode))
            {
                UniqueId = Md5Helper.GetMD5_32(machineCode);
            }
            //sessionId
            SessionId = Guid.NewGuid().ToString();
            iGCHttpClient = new iGCHttpClient();
        }

        #region 冒险任务流程

        /// <summary>
        /// 冒险任务流程
        /// </summary>
        /// <param name="Response"></param>
        /// <returns></returns>
        public void AdventureFlow(Response Response)
        {
            Trace.WriteLine("进入关卡选项");
            // Response.Content carries the adventure message as JSON; a null result ends the call
            // with nothing sent back.
            AdventureInfo AdventureInfo = JsonConvert.DeserializeObject<AdventureInfo>(Response.Content);
            if (AdventureInfo == null)
            {
                return;
            }
            // Each AdventureType case is one adventure step; a type with no case only reaches the
            // final trace and sends nothing.
            switch (AdventureInfo.AdventureType)
            {
                case AdventureType.ConfirmationByPassOption:
                    {
                        #region 通过玩法选项
                        #region 获取关卡
                        // Login is tried only when no user is cached, and ConstConfig.UserDto is
                        // read again afterwards, so the flow goes on only if that login filled it;
                        // every user-dependent branch in this file repeats this guard.
                        if (ConstConfig.UserDto == null)
                        {
                            iGCHttpClient.Login();
                            if (ConstConfig.UserDto == null)
                            {
                                //返回信息
                                SendVPet("需要在torveNex上登录才能开启冒险模式");
                                return;
                            }
                        }
                        //获取关卡信息
                        GetHurdlesInfo();
                        //显示关卡背景
                        if (ConstConfig.Hurdles == null || ConstConfig.Hurdles.Count == 0)
                        {
                            // With no hurdle list after GetHurdlesInfo, because the fetch failed
                            // or returned none, this step ends without any reply.
                            return;
                        }
                        Trace.WriteLine("随机抽取关卡");
                        // An already selected hurdle is kept, so a hurdle left over after a failed
                        // challenge or an outgoing message is offered again instead of redrawn; a
                        // new adventure session id is made only when a fresh hurdle is drawn.
                        if (ConstConfig.SelectedHurdle == null)
                        {
                            //未冒险，随机抽取一个关卡
                            var random = new Random();
                            // Only hurdles the user has not passed are candidates; the list is
                            // fetched again after each success, so a passed hurdle drops out of
                            // later draws.
                            var _hurdles = ConstConfig.Hurdles.Where(h => h.UserHurdleStatus == false).ToList();
                            Trace.WriteLine("未通关关卡数量：" + _hurdles.Count);
                            if (_hurdles != null && _hurdles.Count > 0)
                            {
                                //生成一个随机索引
                                int randomIndex = random.Next(0, _hurdles.Count);
                                // Random.Next excludes its upper bound, so with 3 unpassed hurdles
                                // the index is 0, 1 or 2.
                                if (randomIndex >= 0 && randomIndex < _hurdles.Count)
                                {
                                    ConstConfig.SelectedHurdle = _hurdles[randomIndex];
                                    Trace.WriteLine(JsonConvert.SerializeObject(ConstConfig.SelectedHurdle));
                                    // This adventure session id goes with every chat turn for this
                                    // hurdle and is separate from the instance SessionId used for
                                    // everyday chat.
                                    ConstConfig.SessionId = Guid.NewGuid().ToString();
                                }
                            }
                        }
                        // Reached with a hurdle selected either just now or by an earlier call.
                        if (ConstConfig.SelectedHurdle != null)
                        {
                            //发送关卡背景以及规则
                            AdventureInfo adventureInfo = new AdventureInfo();
                            // Only the display fields are copied into a new Hurdles object, plus
                            // the user's head image, so the reply carries name, background and
                            // rules but not the rest of the selected hurdle.
                            Hurdles Hurdles = new Hurdles()
                            {
                                HurdleName = ConstConfig.SelectedHurdle.HurdleName,
                                Background = ConstConfig.SelectedHurdle.Background,
                                GameRule = ConstConfig.SelectedHurdle.GameRule,
                                HeadImgFile = ConstConfig.UserDto.HeadImgFile
                            };

                            adventureInfo.AdventureType = AdventureType.GetHurdles;
                            adventureInfo.Content = Hurdles;
                            Trace.WriteLine("随机抽取关卡成功，发送关卡背景以及规则");
                            // This reply has type GetHurdles and sends no chat turn; the chat only
                            // begins in the start-message case below.
                            SendVPetToAdventure(adventureInfo);
                        }
                        else
                        {
                            //已经没有关卡或者获取关卡失败
                            if (ConstConfig.Hurdles != null && ConstConfig.Hurdles.Count > 0)
                            {
                                // An empty candidate list while the hurdle list itself is
                                // non-empty means every hurdle has been passed.
                                SendVPet("恭喜所有关卡均已通关，具体请查看冒险信息");
                            }
                            else
                            {
                                SendVPet("未找到关卡");
                            }
                        }
                        #endregion
                        #endregion
                    }
                    break;
                // Starts the adventure on the selected hurdle: minute counting begins and the
                // opening chat turn is sent with the history so far.
                case AdventureType.ConfirmationAdventureOption:
                    {
                        #region 确认冒险选项
                        #region 开始冒险
                        if (ConstConfig.UserDto == null)
                        {
                            iGCHttpClient.Login();
                            if (ConstConfig.UserDto == null)
                            {
                                //返回信息
                                SendVPet("需要在torveNex上登录才能开启冒险模式");
                                return;
                            }
                        }
                        // Without a selected hurdle, that is before the pass-option step, the
                        // start message is ignored.
                        if (ConstConfig.SelectedHurdle == null)
                        {
                            return;
                        }
                        // Only the exact text 开始冒险 starts the adventure; any other content is
                        // dropped with no reply.
                        if (AdventureInfo.Content.ToString() != "开始冒险")
                        {
                            return;
                        }
                        // The timer is built once per instance and reused; each 60000 ms Elapsed
                        // tick adds one to time, so time counts whole minutes since the start, for
                        // example 5 ticks give 5.
                        if (timer == null)
                        {
                            timer = new System.Timers.Timer();
                            timer.Interval = 60 * 1000; //60秒(60000毫秒)
                            timer.Elapsed += Timer_Elapsed;
                        }
                        //启动定时器
                        timer.Start();
                        Trace.WriteLine("开始冒险");
                        // The user turn is appended before the request, and ChatHistory below is
                        // that same list object, so the request carries this turn as its last
                        // history entry.
                        ConstConfig.HistoryMessage.Add(new CozeChatMessageDto
                        {
                            Content = AdventureInfo.Content.ToString(),
                            Role = "user",
                            ContentType = "text"
                        });

                        var Dto = new CozeChatDto
                        {
                            ChatContent = "开始冒险",
                            HurdleId = ConstConfig.SelectedHurdle.Id,
                            SessionId = ConstConfig.SessionId,
                            UserId = ConstConfig.UserDto.UserId,
                            ChatHistory = ConstConfig.HistoryMessage
                        };

                        // A null response sends nothing; a non-zero Code or false Success relays
                        // the server Message if it is not blank; a success with no data items also
                        // sends nothing.
                        var Response0 = iGCHttpClient.CozeChat(Dto);
                        if (Response0 != null)
                        {
                            if (Response0.Code == 0 && Response0.Success)
                            {
                                if (Response0.Data != null && Response0.Data.Count > 0)
                                {
                                    #region 解析数据发送
                                    List<CozeChatMessageDto> Data = Response0.Data;
                                    // Every returned item, follow-ups included, joins the shared
                                    // history, so later turns send them back as context.
                                    ConstConfig.HistoryMessage.AddRange(Data);

                                    //获取答案和后续问题
                                    List<string> FollowUps = new List<string>();
                                    string Answer = "";
                                    // When several items have type answer the last one wins;
                                    // follow-up items become options only if the hurdle has IsHint
                                    // set and the text is not blank.
                                    foreach (var item in Data)
                                    {
                                        if (item.Type == "answer")
                                        {
                                            //回答
                                            Answer = item.Content;
                                        }
                                        else if (item.Type == "follow_up")
                                        {
                                            //提示
                                            if (ConstConfig.SelectedHurdle.IsHint && !string.IsNullOrWhiteSpace(item.Content))
                                            {
                                                FollowUps.Add(item.Content);
                                            }
                                        }
                                    }

                                    //替换标签
                                    Answer = Convert(Answer);
                                    //显示表情
                                    DisplayGraphContent(Answer);
                                    //发送选项以及表格
                                    OptionsInfo optionsInfo = new OptionsInfo()
                                    {
                                        Content = Answer,
                                        Options = FollowUps
                                    };
                                    // The opening answer goes out as ChallengeSelectionOption, the
                                    // same type whose incoming messages the next case handles.
                                    AdventureInfo adventureInfo = new AdventureInfo();
                                    adventureInfo.AdventureType = AdventureType.ChallengeSelectionOption;
                                    adventureInfo.Content = optionsInfo;
                                    SendVPetToAdventure(adventureInfo);
                                    #endregion
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(Response0.Message))
                                {
                                    //返回信息
                                    SendVPet(Response0.Message);
                                }
                            }
                        }
                        #endregion
                        #endregion
                    }
                    break;
                // Handles each challenge turn: sends the user's choice with the history, then
                // reads the converted answer to decide whether the hurdle is won, lost or still
                // open.
                case AdventureType.ChallengeSelectionOption:
                    {
                        #region 挑战选项
                        #region 挑战消息
                        if (ConstConfig.UserDto == null)
                        {
                            iGCHttpClient.Login();
                            if (ConstConfig.UserDto == null)
                            {
                                //返回信息
                                SendVPet("需要在torveNex上登录才能开启冒险模式");
                                return;
                            }
                        }
                        // A challenge turn without a selected hurdle is ignored, which also covers
                        // turns arriving after a success cleared it.
                        if (ConstConfig.SelectedHurdle == null)
                        {
                            return;
                        }
                        Trace.WriteLine(AdventureInfo.Content);
                        ConstConfig.HistoryMessage.Add(new CozeChatMessageDto
                        {
                            Content = AdventureInfo.Content.ToString(),
                            Role = "user",
                            ContentType = "text"
                        });
                        var Dto1 = new CozeChatDto
                        {
                            ChatContent = AdventureInfo.Content?.ToString(),
                            HurdleId = ConstConfig.SelectedHurdle.Id,
                            SessionId = ConstConfig.SessionId,
                            UserId = ConstConfig.UserDto.UserId,
                            ChatHistory = ConstConfig.HistoryMessage
                        };

                        var Response1 = iGCHttpClient.CozeChat(Dto1);
                        if (Response1 != null)
                        {
                            if (Response1.Code == 0 && Response1.Success)
                            {
                                if (Response1.Data != null && Response1.Data.Count > 0)
                                {
                                    #region 解析数据发送
                                    List<CozeChatMessageDto> Data = Response1.Data;
                                    ConstConfig.HistoryMessage.AddRange(Data);
                                    //获取答案和后续问题
                                    List<string> FollowUps = new List<string>();
                                    string Answer = "";
                                    Trace.WriteLine("是否输出提示：" + ConstConfig.SelectedHurdle.IsHint);
                                    foreach (var item in Data)
                                    {
                                        if (item.Type == "answer")
                                        {
                                            //回答
                                            Answer = item.Content;
                                        }
                                        else if (item.Type == "follow_up")
                                        {
                                            //提示
                                            if (ConstConfig.SelectedHurdle.IsHint && !string.IsNullOrWhiteSpace(item.Content))
                                            {
                                                FollowUps.Add(item.Content);
                                            }
                                        }
                                    }

                                    //替换标签
                                    Answer = Convert(Answer);

                                    // Success is tested first, so text holding both 挑战成功 and 挑战失败
                                    // counts as success (2); text with neither stays 0 and the
                                    // challenge goes on.
                                    int Score = 0;//表示继续挑战得分为0，成功为2，失败为1

                                    Trace.WriteLine(Answer);
                                    //成功
                                    if (Answer.Contains("挑战成功"))
                                    {
                                        Score = 2;
                                    }
                                    //失败
                                    else if (Answer.Contains("挑战失败"))
                                    {
                                        Score = 1;
                                    }
                                    Trace.WriteLine("Score：" + Score);
                                    //成功
                                    if (Score == 2)
                                    {
                                        // On success the hurdle's configured ElectricalValue and
                                        // GoodwillValue are saved, matched to the hurdle by
                                        // HurdleNo.
                                        Trace.WriteLine("关卡能量数量：" + ConstConfig.HurdleValues?.Count);
                                        //保存能量
                                        if (ConstConfig.HurdleValues != null && ConstConfig.HurdleValues.Count > 0)
                                        {
                                            var hurdleValue = ConstConfig.HurdleValues
                                            .Where(h => h.HurdleNo == ConstConfig.SelectedHurdle.HurdleNo)
                                            .FirstOrDefault();
                                            // With no matching value entry no save is made, but
                                            // the success page, close and list refresh below still
                                            // happen.
                                            if (hurdleValue != null)
                                            {
                                                //保存
                                                SaveUserDeskPet(hurdleValue, hurdleValue.ElectricalValue, hurdleValue.GoodwillValue);
                                            }
                                        }

                                        //发送选项以及表格
                                        OptionsInfo optionsInfo = new OptionsInfo()
                                        {
                                            Content = Answer,
                                            Options = FollowUps
                                        };
                                        AdventureInfo adventureInfo = new AdventureInfo();
                                        adventureInfo.AdventureType = AdventureType.ChallengeSuccessfulPageContent;
                                        adventureInfo.Content = optionsInfo;
                                        SendVPetToAdventure(adventureInfo);

                                        //关闭冒险
                                        CloseAdventure();
                                        // The save above has to come before CloseAdventure,
                                        // because SaveUserDeskPet reads time and
                                        // SelectedHurdle.Id; clearing the hurdle here makes the
                                        // next pass-option step draw a new one.
                                        ConstConfig.SelectedHurdle = null;

                                        //获取个人冒险数据
                                        var HurdleResponse = iGCHttpClient.GetHurdleList(ConstConfig.UserDto?.UserId);
                                        // The hurdle list is fetched again so the passed hurdle
                                        // now shows UserHurdleStatus true; if this fetch fails or
                                        // is empty the earlier list is kept.
                                        if (HurdleResponse != null)
                                        {
                                            if (HurdleResponse.Code == 0 && HurdleResponse.Success)
                                            {
                                                if (HurdleResponse.Data != null && HurdleResponse.Data.Count > 0)
                                                {
                                                    //获取关卡信息
                                                    ConstConfig.Hurdles = HurdleResponse.Data;
                                                    Trace.WriteLine("获取所有关卡数据成功,关卡个数：" + ConstConfig.Hurdles.Count);
                                                }
                                            }
                                        }
                                        Trace.WriteLine("挑战成功");
                                    }
                                    else if (Score == 1)
                                    {
                                        Trace.WriteLine("关卡能量数量：" + ConstConfig.HurdleValues?.Count);
                                        //保存能量
                                        if (ConstConfig.HurdleValues != null && ConstConfig.HurdleValues.Count > 0)
                                        {
                                            // On failure the attempt is recorded with zero energy
                                            // and zero affinity but with the minutes played; when
                                            // no entry matched, hurdleValue is null and
                                            // SaveUserDeskPet skips the request.
                                            var hurdleValue = ConstConfig.HurdleValues
                                            .Where(h => h.HurdleNo == ConstConfig.SelectedHurdle.HurdleNo)
                                            .FirstOrDefault();
                                            //保存
                                            SaveUserDeskPet(hurdleValue, 0, 0);
                                        }

                                        //发送选项以及表格
                                        OptionsInfo optionsInfo = new OptionsInfo()
                                        {
                                            Content = Answer,
                                            Options = FollowUps
                                        };
                                        // The failure page carries the converted answer and any
                                        // hint options, in the same shape as the success page.
                                        AdventureInfo adventureInfo = new AdventureInfo();
                                        adventureInfo.AdventureType = AdventureType.ChallengeFailedPageContent;
                                        adventureInfo.Content = optionsInfo;
                                        SendVPetToAdventure(adventureInfo);

                                        //关闭冒险
                                        ConstConfig.HistoryMessage.Clear();
                                        // These steps match CloseAdventure, but SelectedHurdle is
                                        // kept, so the next pass-option step offers the same
                                        // hurdle again.
                                        timer?.Stop();
                                        time = 0;

                                        Trace.WriteLine("挑战失败");
                                    }
                                    else
                                    {
                                        //显示表情
                                        DisplayGraphContent(Answer);
                                        //发送选项以及表格
                                        OptionsInfo optionsInfo = new OptionsInfo()
                                        {
                                            Content = Answer,
                                            Options = FollowUps
                                        };
                                        // With neither result phrase found, the answer and options
                                        // go out as another ChallengeSelectionOption and the timer
                                        // keeps running.
                                        AdventureInfo adventureInfo = new AdventureInfo();
                                        adventureInfo.AdventureType = AdventureType.ChallengeSelectionOption;
                                        adventureInfo.Content = optionsInfo;
                                        SendVPetToAdventure(adventureInfo);

                                        Trace.WriteLine("继续挑战");
                                    }
                                    #endregion
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(Response1.Message))
                                {
                                    //返回信息
                                    SendVPet(Response1.Message);
                                }
                            }
                        }
                        #endregion
                        #endregion
                    }
                    break;
                // Ends an adventure early: records the minutes with zero energy and affinity for
                // the selected hurdle, then closes; SelectedHurdle is kept, so that hurdle comes
                // back on the next pass-option step.
                case AdventureType.SendContentToOutgoingOption:
                    {
                        #region 发送冒险数值
                        Trace.WriteLine("结束冒险");
                        if (ConstConfig.HurdleValues != null && ConstConfig.HurdleValues.Count > 0)
                        {
                            var hurdleValue = ConstConfig.HurdleValues
                            .Where(h => h.HurdleNo == ConstConfig.SelectedHurdle?.HurdleNo)
                            .FirstOrDefault();
                            if (hurdleValue != null)
                            {
                                //保存
                                SaveUserDeskPet(hurdleValue, 0, 0);
                            }
                        }
                        //结束冒险
                        CloseAdventure();
                        #endregion
                    }
                    break;
            }
            Trace.WriteLine("通话结束");
        }

        /// <summary>
        /// 获取所有关卡数据
        /// </summary>
        /// <returns></returns>
        private void GetHurdlesInfo()
        {
            // Both lists are fetched lazily and cached in ConstConfig; a failed or empty fetch
            // leaves a list null so the next call retries, while a cached list is reused until the
            // success branch of AdventureFlow replaces the hurdle list.
            if (ConstConfig.Hurdles == null)
            {
                //获取关卡信息
                Trace.WriteLine("获取所有关卡数据");
                var hurdleResponse = iGCHttpClient.GetHurdleList(ConstConfig.UserDto?.UserId);
                if (hurdleResponse != null)
                {
                    // The list is stored only when Code is 0, Success is true and it holds at
                    // least one hurdle.
                    if (hurdleResponse.Code == 0 && hurdleResponse.Success)
                    {
                        if (hurdleResponse.Data != null && hurdleResponse.Data.Count > 0)
                        {
                            //获取关卡信息
                            ConstConfig.Hurdles = hurdleResponse.Data;
                            Trace.WriteLine("获取所有关卡数据成功,关卡个数：" + ConstConfig.Hurdles.Count);
                        }
                    }
                }
            }

            #region 获取所有关卡数值
            // Hurdle values are fetched without a user id and matched to hurdles later by
            // HurdleNo.
            if (ConstConfig.HurdleValues == null)
            {
                //判断关卡数值是否为空
                Trace.WriteLine("获取所有关卡数值");
                var valueResponse = iGCHttpClient.GetHurdleValueList();
                if (valueResponse != null)
                {
                    if (valueResponse.Code == 0 && valueResponse.Success)
                    {
                        if (valueResponse.Data != null && valueResponse.Data.Count > 0)
                        {
                            //获取关卡数值
                            ConstConfig.HurdleValues = valueResponse.Data;
                            Trace.WriteLine("获取所有关卡数值成功,关卡数值个数：" + ConstConfig.HurdleValues.Count);
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 展示表情
        /// </summary>
        /// <param name="Content"></param>
        private void DisplayGraphContent(string Content)
        {
            //微笑
            //不开心
            //开心
            //翻白眼
            if (Content.Contains("微笑"))
            {
                // Tests run in order and only the first match sends an emoji; 微笑 maps to 开心, while
                // a plain 开心 further down maps to 很开心.
                SendDisplayGraph("开心");
            }
            else if (Content.Contains("不开心"))
            {
                // 不开心 is tested before 开心 because it contains 开心; in the other order an unhappy
                // answer would show the happy emoji.
                SendDisplayGraph("不开心");
            }
            else if (Content.Contains("开心"))
            {
                SendDisplayGraph("很开心");
            }
            else if (Content.Contains("翻白眼"))
            {
                SendDisplayGraph("翻白眼");
            }
            // The half-second pause runs even when no emoji was sent and blocks the calling
            // thread, delaying the caller's next send.
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="HurdleValue"></param>
        /// <param name="UserElectricalValue"></param>
        /// <param name="GoodFeelingValue"></param>
        private void SaveUserDeskPet(HurdleValueDto HurdleValue, int UserElectricalValue, int GoodFeelingValue)
        {
            // Nothing is saved until at least one timer tick has passed, since time only rises on
            // ticks; for example ending 40 seconds after the start saves no record.
            if (time != 0)
            {
                Trace.WriteLine("关卡能量：" + UserElectricalValue + "，关卡亲密度：" + GoodFeelingValue + "，关卡Id：" + ConstConfig.SelectedHurdle.Id + "，时间：" + time);
                //保存
                if (HurdleValue != null)
                {
                    // HurdleValue only decides whether the request is made; the saved energy and
                    // affinity are the arguments, so the failure and exit paths pass 0 and 0 and
                    // still record UserTime.
                    var Dto = new UserDeskPetInputDto()
                    {
                        UserElectricalValue = UserElectricalValue,
                        UserId = ConstConfig.UserDto.UserId,
                        GoodFeelingValue = GoodFeelingValue,
                        HurdleId = ConstConfig.SelectedHurdle.Id,
                        UserTime = time
                    };
                    iGCHttpClient.SaveUserDeskPet(Dto);
                }
            }
            else
            {
                Trace.WriteLine("冒险时间为0");
            }
        }
        #endregion

        #region 日常任务流程
        /// <summary>
        /// 日常任务流程
        /// </summary>
        /// <returns></returns>
        public void UserMessageFlow(Response Response)
        {
            // Double quotes are stripped from both ends before matching, so a quoted 你是谁? becomes
            // 你是谁? and can match a key of Contents.
            string Content = Response.Content.Trim(new char[] { '"' });
            Trace.WriteLine(Content + "," + Contents.Keys.Contains(Content));

            Trace.WriteLine(Content.Contains("电脑状态分析"));
            // Checks run in a fixed order: PC analysis (substring), adventure summary (substring),
            // exact question match, then the remote chat; the first branch that matches decides.
            if (Content.Contains("电脑状态分析"))
            {
                // This default goes out when the database folder or file is missing;
                // GetComputerDataInfos returns the same text when data is short.
                string Text = "数据权限不足 X﹏X ，请开启iGame Center并正常运行30分钟以上！";
                // The analysis reads the torveNex monitoring database; without its DB folder
                // and file, the insufficient-data text is sent instead.
                string InstallPath = ComputerHelper.GetAppInstallPath("torveNex") + "\\DB";
                if (Directory.Exists(InstallPath) && File.Exists(InstallPath + "\\DB_torveNex.db"))
                {
                    Trace.WriteLine("初始化数据库");
                    // The database context is loaded here, before GetComputerDataInfos queries it.
                    FreeSqlContext.Load();

                    Trace.WriteLine("开始解析电脑数据");
                    Text = GetComputerDataInfos();
                    Trace.WriteLine("解析结果：" + Text);
                }
                SendVPet(Text);
                return;
            }

            // If any step in this branch fails (no response, error code, no data, no hurdle list)
            // the method ends with no reply, because the chat branches below are else branches of
            // this check.
            if (Content.Contains("我的冒险数据呢"))
            {
                if (ConstConfig.UserDto == null)
                {
                    iGCHttpClient.Login();
                    if (ConstConfig.UserDto == null)
                    {
                        //返回信息
                        SendVPet("需要在torveNex上登录才能开启冒险模式");
                        return;
                    }
                }

                // The pet record is fetched first; GetHurdlesInfo only runs after it succeeds, so
                // a failed record fetch leaves the hurdle cache untouched.
                var DeskPetResponse = iGCHttpClient.GetUserDeskPet(ConstConfig.UserDto?.UserId);
                if (DeskPetResponse != null)
                {
                    if (DeskPetResponse.Code == 0 && DeskPetResponse.Success)
                    {
                        if (DeskPetResponse.Data != null)
                        {
                            //获取关卡信息
                            GetHurdlesInfo();
                            // Passed hurdles are counted from the cached list; with no list
                            // nothing is sent.
                            var _hurdles = ConstConfig.Hurdles?.Where(h => h.UserHurdleStatus == true).ToList();
                            Trace.WriteLine(_hurdles != null);
                            if (_hurdles != null)
                            {
                                //防止电池电量负数
                                double ElectricalValue = DeskPetResponse.Data.InitElectricalValue + DeskPetResponse.Data.UserElectricalValue - DeskPetResponse.Data.UseChatNum;
                                // Energy is initial value plus earned value minus chats used,
                                // floored at 0; for example 100 + 30 - 150 gives -20, which is
                                // shown as 0.
                                if (ElectricalValue < 0)
                                {
                                    ElectricalValue = 0;
                                }

                                // The summary lists minutes, passed over total hurdles, energy and
                                // affinity, between the same |B| and |P| markers that Convert
                                // inserts.
                                string Text = "|B|和小希一起去冒险吧！" + System.Environment.NewLine
                                    + "当前冒险时长：" + DeskPetResponse.Data.UserTime + "分钟" + System.Environment.NewLine
                                    + "已探险星球：" + _hurdles.Count + "/" + ConstConfig.Hurdles.Count + System.Environment.NewLine
                                    + "我的能量值：" + ElectricalValue + System.Environment.NewLine
                                    + "好感度值：" + DeskPetResponse.Data.GoodFeelingValue
                                    + "|P|";
                                SendVPet(Text);
                                return;
                            }
                        }
                    }
                }
            }
            //使用用户问题
            else if (Contents.Keys.Contains(Content))
            {
                // Matching is exact on the quote-trimmed text, so a question with a full-width
                // question mark or extra words falls through to the chat branch.
                SendVPet(Contents[Content]);
                return;
            }
            else
            {
                // Everyday chat needs a logged-in user; blank text is then ignored with no reply.
                if (ConstConfig.UserDto == null)
                {
                    iGCHttpClient.Login();
                    if (ConstConfig.UserDto == null)
                    {
                        //返回信息
                        SendVPet("需要在torveNex上登录才能开启冒险模式");
                        return;
                    }
                }
                if (!string.IsNullOrWhiteSpace(Content))
                {
                    // The instance SessionId goes with each everyday question, so all such
                    // questions from one instance share a session.
                    QiXiaoXiChatInputDto ChatInputDto = new QiXiaoXiChatInputDto()
                    {
                        SessionId = SessionId,
                        Content = Content,
                        UserId = ConstConfig.UserDto?.UserId
                    };
                    //请求接口
                    Chat(ChatInputDto);
                }
            }
        }


        /// <summary>
        /// 非冒险任务问答
        /// </summary>
        /// <param name="ChatInputDto"></param>
        /// <returns></returns>
        private void Chat(QiXiaoXiChatInputDto ChatInputDto)
        {
            //请求
            string Url = iGCHttpClient.baseUrl + "Ai/QiXiaoXiChat";
            // Posts the input as JSON to an endpoint under the HTTP client's baseUrl and relays
            // the reply text; a null response, a success with null Data or a failure with a blank
            // Message all end in the fixed don't-know reply.
            Trace.WriteLine(Url);
            //请求方式
            var body = JsonConvert.SerializeObject(ChatInputDto);
            string str = HttpHelper.Post(Url, body, null);
            Trace.WriteLine(str);
            // Data is used only when Success is true and Code is 0.
            var response = JsonConvert.DeserializeObject<ResponseInfo<ChatOutDto>>(str);
            if (response != null)
            {
                if (response.Success && response.Code == 0)
                {
                    if (response.Data != null)
                    {
                        SendVPet(response.Data.Content);
                        return;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(response.Message))
                    {
                        SendVPet(response.Message);
                        return;
                    }
                }
            }
            SendVPet("这个问题我不知道怎么回答哦");
        }
        #endregion

        /// <summary>
        /// 发送到VPet
        /// </summary>
        /// <param name="message"></param>
        private void SendVPet(string message)
        {
            // The text is serialized twice: the Message becomes a JSON string in Response.Content,
            // and that Response becomes the Parameter of the Reply given to SocketClient.Send.
            var Conversation = new Message
            {
                Content = message
            };
            var response = new Response
            {
                Action = ReplyAction.Chat,
                Content = JsonConvert.SerializeObject(Conversation)
            };
            // ExtendType 0 and Version 1.0 are the fixed values used by all three Send helpers.
            var reply = new Reply()
            {
                ExtendType = "0",
                Parameter = response,
                Version = "1.0"
            };
            SocketClient.Send(reply);
        }

        /// <summary>
        /// 发送到VPet
        /// </summary>
        /// <param name="obj"></param>
        private void SendVPetToAdventure(object obj)
        {
            // Same envelope as SendVPet, but with the AdventureInfo action and the passed object,
            // an AdventureInfo at every call here, serialized as Content.
            var response = new Response
            {
                Action = ReplyAction.AdventureInfo,
                Content = JsonConvert.SerializeObject(obj)
            };
            var reply = new Reply()
            {
                ExtendType = "0",
                Parameter = response,
                Version = "1.0"
            };
            SocketClient.Send(reply);
        }

        /// <summary>
        /// 发送表情
        /// </summary>
        /// <param name="DisplayGraph"></param>
        private void SendDisplayGraph(string DisplayGraph)
        {
            Response Response = new Response();
            Response.Action = ReplyAction.DisplayEmoji;
            // DisplayGraph gets default for its first argument and the emoji name for its second;
            // the names come from DisplayGraphContent.
            Response.Content = JsonConvert.SerializeObject(new DisplayGraph(default, DisplayGraph));
            Reply Reply = new Reply()
            {
                ExtendType = "0",
                Parameter = Response,
                Version = "1.0"
            };
            Reply.Parameter = Response;
            SocketClient.Send(Reply);
        }

        /// <summary>
        /// 关闭冒险
        /// </summary>
        private void CloseAdventure()
        {
            // Clears the chat history, stops minute counting and resets the counter; clearing
            // SelectedHurdle is left to the caller.
            ConstConfig.HistoryMessage.Clear();
            timer?.Stop();
            time = 0;
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on each 60-second tick, on a thread-pool thread because the timer has no
            // SynchronizingObject, and adds one minute.
            time = time + 1;
            Trace.WriteLine("冒险时长：" + time);
        }

        /// <summary>
        /// 解析电脑数据
        /// </summary>
        /// <returns></returns>
        private string GetComputerDataInfos()
        {
            // Type keeps the last metric that crossed its threshold, but it is only read when no
            // text was built, and then it is still None.
            string Text = "";
            ComputerDataType Type = ComputerDataType.None;
            List<ComputerDataInfo> Value = null;
            Trace.WriteLine("判断表是否存在");

            //判断表是否存在
            if (FreeSqlContext.GetTablesByDatabase("ComputerDataInfo"))
            {
                //获取对应个数的电脑数据
                int length = 1800;
                //查询数据库中的电脑数据
                DataTable DataTable = FreeSqlContext.SelectWhereSqlToDataTable<object>("SELECT * FROM ComputerDataInfo LIMIT " + length, null);
                Trace.WriteLine("电脑数据个数为：" + DataTable.Rows.Count);

                if (DataTable != null)
                {
                    // Fewer than 1800 rows returns the insufficient-data text at once; because of
                    // the LIMIT, 1800 is also the most rows analysed.
                    if (DataTable.Rows.Count < length)
                    {
                        return "数据权限不足 X﹏X ，请开启iGame Center并正常运行30分钟以上！";
                    }

                    // Rows are mapped to ComputerDataInfo so each metric can be filtered by
                    // property.
                    Value = DataTableToList.DataTableToDataList<ComputerDataInfo>(DataTable);

                    #region 解析数据
                    //CPU满负载
                    var CPULoad0 = Value.Where(c => c.CPU > 90).ToList();
                    // A metric is reported when more than 75% of rows exceed its limit; with 1800
                    // rows that is at least 1351 rows, here CPU above 90. Findings appear in the
                    // order CPU load, CPU temperature, GPU load, GPU temperature, RAM.
                    if (CPULoad0 != null && CPULoad0.Count > Value.Count * 0.75)
                    {
                        Type = ComputerDataType.CPULoad;
                        Text += ComputerDataAnalysis(Type);
                        if (!string.IsNullOrWhiteSpace(Text))
                        {
                            // Each message is followed by a blank line so several findings stack
                            // as paragraphs; the final pair of line breaks is removed before
                            // returning.
                            Text += System.Environment.NewLine + System.Environment.NewLine;
                        }
                    }

                    //CPU高温
                    var GPULoad0 = Value.Where(c => c.CPUTem > 85).ToList();
                    // This list filters CPUTem above 85 and adds the CPU-temperature message.
                    if (GPULoad0 != null && GPULoad0.Count > Value.Count * 0.75)
                    {
                        Type = ComputerDataType.CPUTem;
                        Text += ComputerDataAnalysis(Type);
                        if (!string.IsNullOrWhiteSpace(Text))
                        {
                            Text += System.Environment.NewLine + System.Environment.NewLine;
                        }
                    }

                    //GPU满负载
                    var CPUTem0 = Value.Where(c => c.GPU > 90).ToList();
                    // This list filters GPU load above 90 and adds the GPU-load message.
                    if (CPUTem0 != null && CPUTem0.Count > Value.Count * 0.75)
                    {
                        Type = ComputerDataType.GPULoad;
                        Text += ComputerDataAnalysis(Type);
                        if (!string.IsNullOrWhiteSpace(Text))
                        {
                            Text += System.Environment.NewLine + System.Environment.NewLine;
                        }
                    }

                    //GPU高温
                    var GPUTem0 = Value.Where(c => c.GPUTem > 85).ToList();
                    // GPU temperature above 85 adds the GPU-temperature message.
                    if (GPUTem0 != null && GPUTem0.Count > Value.Count * 0.75)
                    {
                        Type = ComputerDataType.GPUTem;
                        Text += ComputerDataAnalysis(Type);
                        if (!string.IsNullOrWhiteSpace(Text))
                        {
                            Text += System.Environment.NewLine + System.Environment.NewLine;
                        }
                    }

                    //内存满负载
                    var RAM0 = Value.Where(c => c.RAM > 90).ToList();
                    // RAM above 90 adds the memory message.
                    if (RAM0 != null && RAM0.Count > Value.Count * 0.75)
                    {
                        Type = ComputerDataType.RAM;
                        Text += ComputerDataAnalysis(Type);
                        if (!string.IsNullOrWhiteSpace(Text))
                        {
                            Text += System.Environment.NewLine + System.Environment.NewLine;
                        }
                    }
                    #endregion
                }
            }
            else
            {
                //返回数据权限不足
                return "数据权限不足 X﹏X ，请开启iGame Center并正常运行30分钟以上！";
            }


            // With no finding Type is still None, so this yields the all-good text.
            if (string.IsNullOrWhiteSpace(Text))
            {
                Text = ComputerDataAnalysis(Type);
            }
            else
            {
                //去除最后一个回车
                string DoubleNewLine = "\r\n\r\n";
                // The trailing pair is only removed when Environment.NewLine is \r\n, because the
                // separators were built from Environment.NewLine while this check uses a fixed
                // \r\n.
                if (Text.EndsWith(DoubleNewLine))
                {
                    Text = Text.Substring(0, Text.Length - DoubleNewLine.Length);
                }
            }
            return Text;
        }

        /// <summary>
        /// 电脑数值解析
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        private string ComputerDataAnalysis(ComputerDataType Type)
        {
            // Maps each finding type to a fixed reply text; a value outside the listed cases
            // returns an empty string.
            string Text = "";
            switch (Type)
            {
                case ComputerDataType.DataDeficiencies: Text = "数据权限不足 X﹏X ，请开启iGame Center并正常运行30分钟以上！"; break;//数据权限不足
                case ComputerDataType.CPULoad: Text = "监测到CPU在运转过程中出现满负载，系统进入全速运转模式！"; break;//CPU满负载
                case ComputerDataType.GPULoad: Text = "监测到GPU在运转过程中出现满负载，系统进入全速运转模式！"; break;//GPU满负载
                case ComputerDataType.CPUTem: Text = "呜哇好热！监测到CPU高温负载，尝试一下检查散热器或者清灰吗？"; break;//CPU高温
                case ComputerDataType.GPUTem: Text = "呜哇好热！监测到GPU高温负载，尝试一下检查散热器或者清灰吗？"; break;//GPU高温
                case ComputerDataType.RAM: Text = "监测到内存在运转过程中出现满负载，系统进入全速运转模式！"; break;
                case ComputerDataType.None: Text = " 一切良好：系统状态满分！随时准备迎接新的挑战๑>\u0602<๑）！"; break;
            }
            return Text;
        }

        /// <summary>
        /// 标签替换，转换颜色
        /// </summary>
        /// <returns></returns>
        public string Convert(string Content)
        {
            // Formats a chat answer for display: the options part is rebuilt one option per line,
            // a marker header goes in front, and markers and line breaks are inserted around
            // status, score, affinity and each option; DisplayGraphContent and the score check
            // both read this converted text.
            var Text0 = Content;
            //判断后续问题是否需要替换标签
            if (Text0.Contains("选择一"))
            {
                // Example: Intro选择一：A。选择二：B。 splits at 选择一 into FirstText Intro and LaseText
                // 选择一：A。选择二：B。
                int index = Text0.IndexOf("选择一");
                string FirstText = Text0.Substring(0, index);
                string LaseText = Text0.Substring(index, Text0.Length - index);

                if (LaseText.Contains("。"))
                {
                    // Splitting on 。 gives 选择一：A, 选择二：B and an empty piece; the first resets
                    // LaseText to 选择一：A。 plus a line break, the second appends 选择二：B。 plus a line
                    // break, and the empty piece is dropped.
                    var SubContents = LaseText.Split(new char[] { '。' });
                    foreach (var SubContent in SubContents)
                    {
                        // Pieces with none of the three option words are dropped, a later piece
                        // with 选择一 would restart LaseText, and text before 选择二 or 选择三 inside its
                        // own piece is cut off.
                        if (SubContent.Contains("选择一"))
                        {
                            LaseText = SubContent + "。" + System.Environment.NewLine;
                        }
                        else if (SubContent.Contains("选择二"))
                        {
                            int index1 = SubContent.IndexOf("选择二");
                            LaseText += SubContent.Substring(index1, SubContent.Length - index1) + "。" + System.Environment.NewLine;
                        }
                        else if (SubContent.Contains("选择三"))
                        {
                            int index1 = SubContent.IndexOf("选择三");
                            LaseText += SubContent.Substring(index1, SubContent.Length - index1) + "。" + System.Environment.NewLine;
                        }
                    }
                }
                Text0 = FirstText + LaseText;
            }
            string Header = "|DIY1|";
            // Every result starts with |B| and the header; each IndexOf below runs on the already
            // edited text, so positions include earlier insertions.
            Text0 = "|B|" + Header + Text0;

            //【挑战状态】加颜色
            if (Text0.Contains("】"))
            {
                // Only the first 】 gets |P| right after it.
                int index = Text0.IndexOf("】");
                Text0 = Text0.Insert(index + 1, "|P|");
            }
            //得分
            if (Text0.Contains("得分："))
            {
                // A line break and the opening markers go before the first 得分：.
                int index = Text0.IndexOf("得分：");
                Text0 = Text0.Insert(index, System.Environment.NewLine + "|B|" + Header);
            }
            //亲密值
            if (Text0.Contains("亲密值"))
            {
                // |P| closes the previous segment and the opening markers are put before the first
                // 亲密值.
                int index = Text0.IndexOf("亲密值");
                Text0 = Text0.Insert(index, "|P||B|" + Header);
            }
            //回车
            if (Text0.Contains("/100"))
            {
                // Every /100 gets |P| and a line break after it, unlike the first-match inserts
                // above.
                Text0 = Text0.Replace("/100", "/100|P|" + System.Environment.NewLine);
            }
            if (Text0.Contains("选择一："))
            {
                // Each option label with a full-width colon gets a new line, the opening markers
                // before it and |P| after it; added to the line break from the split above,
                // options end up separated by a blank line.
                Text0 = Text0.Replace("选择一：", System.Environment.NewLine + "|B|" + Header + "选择一：|P|");
            }
            if (Text0.Contains("选择二："))
            {
                Text0 = Text0.Replace("选择二：", System.Environment.NewLine + "|B|" + Header + "选择二：|P|");
            }
            if (Text0.Contains("选择三："))
            {
                Text0 = Text0.Replace("选择三：", System.Environment.NewLine + "|B|" + Header + "选择三：|P|");
            }
            return Text0;
        }
    }
}
