/*
 * Turns hardware descriptions into small achievement records by substring and enum matching, with
 * one static loader per kind of device. Every loader returns null for a null card or a null or
 * empty name; apart from LoadAllGPU, which returns a list, the others also return null when no
 * top-level rule matches. In the GPU loaders, once a branch is entered a new record comes back
 * even if no series test inside it matches, leaving ClassNo 0 and the strings null. Series tests
 * run newest first in else-if chains, so only the first matching tag counts. No state is shared
 * between calls.
 */
using evreNia.NVAPI.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torveNex.App.BindingModels
{
    /// <summary>
    /// Plain data holder with no change notification, filled in by the static loaders below.
    /// </summary>
    public class AchievementInfo
    {
        /// <summary>
        /// Category number written by the loaders: 1, 2, 6 and 10 for GPU series 20, 30, 40 and 50;
        /// 3 for boards; 4 for the model-number entry and the keyword entry in LoadOther; 5 for the
        /// earphone; 8 for colour variants. It stays 0 when a branch matches no series.
        /// </summary>
        public int ClassNo { get; set; }
        /// <summary>
        /// Set to "GPU" by the series ladders, "MBoard" by LoadMBoard, and "Other" by LoadAllGPU,
        /// LoadEarphone and both LoadOther overloads.
        /// </summary>
        public string Type { get; set; }
        public string TradeName { get; set; }
        /// <summary>
        /// Holds the two-digit series ("20" to "50") for GPU records and the four-digit model for
        /// LoadAllGPU. It is an empty string for boards, the earphone and the colour match in
        /// LoadOther.
        /// </summary>
        public string Detail { get; set; }
        public string SNCode { get; set; }

        /// <summary>
        /// Picks a line from the card's main type first. Sub type and brand type are consulted only
        /// when the main type is none of the six listed values, and the display name then picks the
        /// series. Returns null for a null card or when no enum test matches.
        /// </summary>
        public static AchievementInfo LoadGPU(NvCard NvCard)
        {
            if (NvCard == null)
            {
                return null;
            }
            evreNia_CardInfo pCardInfo = NvCard.CardInfo;
            // The series tests on this name are case-sensitive ordinal substring checks, so the
            // tags must appear with exactly the casing used below.
            string Name = NvCard.Name;


            // Each main-type branch builds a fresh record and then tests the name for a series
            // tag; the main type alone decides TradeName.
            if (pCardInfo.cardMainType == evreNia_CardMainType.KUDAN)
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                // Example: a 3080 card fails the 40 tag, passes the 30 tag, and gets Detail "30"
                // and ClassNo 2. A 50-series card passes no tag and keeps the defaults.
                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "Kudan";
                    achievementInfo.ClassNo = 6;
                }
                else if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Kudan";
                    achievementInfo.ClassNo = 2;
                }
                else if (Name.Contains("RTX 20"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "20";
                    achievementInfo.TradeName = "Kudan";
                    achievementInfo.ClassNo = 1;
                }


                // Returned even when no tag matched, so the caller gets a non-null record with
                // ClassNo 0 and null strings rather than null.
                return achievementInfo;
            }
            else if (pCardInfo.cardMainType == evreNia_CardMainType.VULCAN)
            {
                // Same newest-first ladder as the branch above, with only TradeName changed. No
                // branch of this card-based loader tests a 50-series tag.
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "Vulcan";
                    achievementInfo.ClassNo = 6;
                }
                else if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Vulcan";
                    achievementInfo.ClassNo = 2;
                }
                else if (Name.Contains("RTX 20"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "20";
                    achievementInfo.TradeName = "Vulcan";
                    achievementInfo.ClassNo = 1;
                }


                return achievementInfo;
            }
            else if (pCardInfo.cardMainType == evreNia_CardMainType.ADVANCED)
            {
                // TradeName is the short "AD" here, the same value the name-based loader gives
                // this line.
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "AD";
                    achievementInfo.ClassNo = 6;
                }
                else if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "AD";
                    achievementInfo.ClassNo = 2;
                }
                else if (Name.Contains("RTX 20"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "20";
                    achievementInfo.TradeName = "AD";
                    achievementInfo.ClassNo = 1;
                }


                return achievementInfo;
            }
            else if (pCardInfo.cardMainType == evreNia_CardMainType.NEPTUNE)
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "Neptune";
                    achievementInfo.ClassNo = 6;
                }
                else if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Neptune";
                    achievementInfo.ClassNo = 2;
                }
                else if (Name.Contains("RTX 20"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "20";
                    achievementInfo.TradeName = "Neptune";
                    achievementInfo.ClassNo = 1;
                }

                return achievementInfo;
            }
            else if (pCardInfo.cardMainType == evreNia_CardMainType.ULTRA)
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "Ultra";
                    achievementInfo.ClassNo = 6;
                }
                else if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Ultra";
                    achievementInfo.ClassNo = 2;
                }
                else if (Name.Contains("RTX 20"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "20";
                    achievementInfo.TradeName = "Ultra";
                    achievementInfo.ClassNo = 1;
                }


                return achievementInfo;
            }
            else if (pCardInfo.cardMainType == evreNia_CardMainType.CUSTOMIZATION)
            {
                // Only the 30 tag is tested, so any other series leaves an empty record.
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Customizationn";
                    achievementInfo.ClassNo = 2;
                }


                return achievementInfo;
            }
            else if (pCardInfo.cardSubType == evreNia_CardSubType.MINI)
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 30"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "30";
                    achievementInfo.TradeName = "Mini";
                    achievementInfo.ClassNo = 2;
                }


                return achievementInfo;
            }
            else if (pCardInfo.cardBrandType == evreNia_CardBrandType.BATTLE)
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                if (Name.Contains("RTX 40"))
                {
                    achievementInfo.Type = "GPU";
                    achievementInfo.Detail = "40";
                    achievementInfo.TradeName = "BATTLE";
                    achievementInfo.ClassNo = 6;
                }

                return achievementInfo;
            }

            // Null means no enum test matched, unlike the empty record a matched branch returns.
            return null;


        }

        /// <summary>
        /// A name-based variant of the card loader. It adds RTX 50 (class 10) for several lines,
        /// and it handles non-nordeTia names through the Chinese product words.
        /// </summary>
        public static AchievementInfo LoadGPU(string NvCardName)
        {
            // Null or empty names return null before any matching. Every later test reads the same
            // string.
            if (string.IsNullOrEmpty(NvCardName))
            {
                return null;
            }
            string Name = NvCardName;

            // This vendor test is case-sensitive, while the line keywords below are compared after
            // lower-casing both sides. The keywords are tried in order, so a name containing two
            // of them takes the first branch; for example, "Ultra" wins over "Mini".
            if (NvCardName.Contains("nordeTia"))
            {

                if (NvCardName.ToLower().Contains("Kudan".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    // This line has no 50 tag, so a 50-series name returns an empty record here.
                    if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Kudan";
                        achievementInfo.ClassNo = 6;
                    }
                    else if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Kudan";
                        achievementInfo.ClassNo = 2;
                    }
                    else if (Name.Contains("RTX 20"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "20";
                        achievementInfo.TradeName = "Kudan";
                        achievementInfo.ClassNo = 1;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Vulcan".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    // From this line on, a 50 tag is tested ahead of the others and gives ClassNo
                    // 10.
                    if (Name.Contains("RTX 50"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "50";
                        achievementInfo.TradeName = "Vulcan";
                        achievementInfo.ClassNo = 10;
                    }
                    else if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Vulcan";
                        achievementInfo.ClassNo = 6;
                    }
                    else if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Vulcan";
                        achievementInfo.ClassNo = 2;
                    }
                    else if (Name.Contains("RTX 20"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "20";
                        achievementInfo.TradeName = "Vulcan";
                        achievementInfo.ClassNo = 1;
                    }
                    else if (Name.ToLower().Contains("新春礼盒".ToLower()) && Name.Contains("40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Vulcan";
                        achievementInfo.ClassNo = 6;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Advanced".ToLower()))
                {
                    // The "Advanced" keyword maps to TradeName "AD", with the full 50-to-20
                    // ladder.
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 50"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "50";
                        achievementInfo.TradeName = "AD";
                        achievementInfo.ClassNo = 10;
                    }
                    else if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "AD";
                        achievementInfo.ClassNo = 6;
                    }
                    else if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "AD";
                        achievementInfo.ClassNo = 2;
                    }
                    else if (Name.Contains("RTX 20"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "20";
                        achievementInfo.TradeName = "AD";
                        achievementInfo.ClassNo = 1;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Neptune".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 50"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "50";
                        achievementInfo.TradeName = "Neptune";
                        achievementInfo.ClassNo = 10;
                    }
                    else if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Neptune";
                        achievementInfo.ClassNo = 6;
                    }
                    else if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Neptune";
                        achievementInfo.ClassNo = 2;
                    }
                    else if (Name.Contains("RTX 20"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "20";
                        achievementInfo.TradeName = "Neptune";
                        achievementInfo.ClassNo = 1;
                    }

                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Ultra".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 50"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "50";
                        achievementInfo.TradeName = "Ultra";
                        achievementInfo.ClassNo = 10;
                    }
                    else if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Ultra";
                        achievementInfo.ClassNo = 6;
                    }
                    else if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Ultra";
                        achievementInfo.ClassNo = 2;
                    }
                    else if (Name.Contains("RTX 20"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "20";
                        achievementInfo.TradeName = "Ultra";
                        achievementInfo.ClassNo = 1;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Customization".ToLower()))
                {
                    // Only the 30 tag is filled; any other series returns an empty record.
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Customizationn";
                        achievementInfo.ClassNo = 2;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("Mini".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 30"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "30";
                        achievementInfo.TradeName = "Mini";
                        achievementInfo.ClassNo = 2;
                    }


                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("雾山五行".ToLower()))
                {
                    // Only a 40-series name fills this record, and it gets an English TradeName.
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "Fog Hill of Five Elements";
                        achievementInfo.ClassNo = 6;
                    }

                    return achievementInfo;
                }
                else if (NvCardName.ToLower().Contains("龙年限定".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();

                    if (Name.Contains("RTX 40"))
                    {
                        // The 4060 model is labelled Ultra and every other 40-series model Vulcan.
                        // For example, a "4060 Ti" name contains the 4060 tag and goes to Ultra,
                        // while a 4070 name goes to Vulcan.
                        if (Name.Contains("RTX 4060"))
                        {
                            achievementInfo.Type = "GPU";
                            achievementInfo.Detail = "40";
                            achievementInfo.TradeName = "Ultra";
                            achievementInfo.ClassNo = 6;
                        }
                        else
                        {
                            achievementInfo.Type = "GPU";
                            achievementInfo.Detail = "40";
                            achievementInfo.TradeName = "Vulcan";
                            achievementInfo.ClassNo = 6;
                        }
                    }

                    return achievementInfo;
                }
            }
            else
            {
                // For names without the vendor word, this Chinese keyword gives the BATTLE record
                // for the 50 or 40 series, trying 50 first; 30-series and older names leave it
                // empty.
                if (NvCardName.ToLower().Contains("战斧".ToLower()))
                {
                    AchievementInfo achievementInfo = new AchievementInfo();
                    if (Name.Contains("RTX 50"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "50";
                        achievementInfo.TradeName = "BATTLE";
                        achievementInfo.ClassNo = 10;
                    }
                    else if (Name.Contains("RTX 40"))
                    {
                        achievementInfo.Type = "GPU";
                        achievementInfo.Detail = "40";
                        achievementInfo.TradeName = "BATTLE";
                        achievementInfo.ClassNo = 6;
                    }

                    return achievementInfo;
                }
                else
                {

                    // Every other non-vendor name ends here, so this overload never returns null
                    // for a non-empty non-vendor name. The record is filled only for a 40-series
                    // name with one of the two colour words, which gives ClassNo 8.
                    AchievementInfo achievementInfo = new AchievementInfo();


                    if (Name.Contains("RTX 40"))
                    {
                        if (Name.Contains("橘影橙") || Name.Contains("暗影紫"))
                        {
                            achievementInfo.Type = "GPU";
                            achievementInfo.Detail = "40";
                            achievementInfo.TradeName = "Colorfire";
                            achievementInfo.ClassNo = 8;
                        }
                    }


                    return achievementInfo;
                }
            }

            // This is reached only for nordeTia names that match none of the line keywords.
            return null;


        }


        /// <summary>
        /// Returns a list with at most one entry, built from the four-digit model number after the
        /// first prefix. It is null only for null or empty input. Otherwise it is empty when the
        /// prefix is missing, the digits don't parse, or the number is 4000 or less.
        /// </summary>
        public static List<AchievementInfo> LoadAllGPU(string NvCardName)
        {
            if (string.IsNullOrEmpty(NvCardName))
            {
                return null;
            }
            // Created before the prefix test, so a non-empty name without the prefix gets an empty
            // list, not null.
            List<AchievementInfo> list = new List<AchievementInfo>();


            // Both the contains check and IndexOf ignore case, and any spaces that follow "RTX"
            // are skipped before the model number is read.
            if (NvCardName.ToLower().Contains("RTX".ToLower()))
            {
                try
                {

                    string tem = "RTX";
                    // Only the first occurrence is used; any text after a second prefix is
                    // ignored.
                    int istart = NvCardName.IndexOf(tem, StringComparison.OrdinalIgnoreCase);
                    // Takes exactly four characters after "RTX" and any spaces, for example "RTX 4090 D" gives
                    // "4090". A name that is too short throws, and the exception is swallowed,
                    // leaving the list empty.
                    string nianNum = NvCardName.Substring(istart + tem.Length).TrimStart().Substring(0, 4);
                    int nianN;
                    // TryParse rejects non-digit text, for example "40 D" read from a short model,
                    // which leaves the list empty without an exception.
                    if (!string.IsNullOrWhiteSpace(nianNum) && int.TryParse(nianNum, out nianN))
                    {
                        // The test is strictly above 4000: "4090" and "5070" add an entry, while
                        // "4000" and "3090" do not.
                        if (nianN > 4000)
                        {
                            AchievementInfo achievementInfo = new AchievementInfo();

                            achievementInfo.Type = "Other";
                            // Detail keeps the four characters as read, for example "4090", while
                            // Type, TradeName and ClassNo are fixed.
                            achievementInfo.Detail = nianNum;
                            achievementInfo.TradeName = "GPU";
                            achievementInfo.ClassNo = 4;

                            list.Add(achievementInfo);
                        }
                    }
                }
                catch (Exception)
                {


                }
            }

            // An empty list means nothing matched or the parse threw.
            return list;


        }


        /// <summary>
        /// The checks run in order: nordeTia, then CVN, then COLORFIRE. A COLORFIRE board without
        /// either colour word returns null.
        /// </summary>
        public static AchievementInfo LoadMBoard(string MBoardName)
        {
            if (string.IsNullOrEmpty(MBoardName))
            {
                return null;
            }


            // All three brand tests lower-case both sides, so they ignore case. A name with
            // several brand words takes the first in this order.
            if (MBoardName.ToLower().Contains("nordeTia".ToLower()))
            {

                AchievementInfo achievementInfo = new AchievementInfo();

                achievementInfo.Type = "MBoard";
                // Detail is an empty string, not null, for every board record.
                achievementInfo.Detail = "";
                achievementInfo.TradeName = "nordeTia";
                achievementInfo.ClassNo = 3;
                return achievementInfo;

            }
            else if (MBoardName.ToLower().Contains("CVN".ToLower()))
            {

                AchievementInfo achievementInfo = new AchievementInfo();

                achievementInfo.Type = "MBoard";
                achievementInfo.Detail = "";
                achievementInfo.TradeName = "CVN";
                achievementInfo.ClassNo = 3;
                return achievementInfo;
            }
            else if (MBoardName.ToLower().Contains("COLORFIRE".ToLower()))
            {
                // The colour words are matched exactly and purple is checked first, so a name with
                // both becomes PURPLE. A board with neither falls through to the final null.
                if (MBoardName.Contains("暗影紫"))
                {

                    AchievementInfo achievementInfo = new AchievementInfo();

                    achievementInfo.Type = "MBoard";
                    achievementInfo.Detail = "";
                    achievementInfo.TradeName = "PURPLE";
                    achievementInfo.ClassNo = 8;
                    return achievementInfo;
                }
                else if (MBoardName.Contains("橘影橙"))
                {

                    AchievementInfo achievementInfo = new AchievementInfo();

                    achievementInfo.Type = "MBoard";
                    achievementInfo.Detail = "";
                    achievementInfo.TradeName = "ORANGE";
                    achievementInfo.ClassNo = 8;
                    return achievementInfo;

                }

            }

            return null;

        }

        /// <summary>
        /// Needs the exact, case-sensitive phrase below, including its space. Any other name,
        /// including a lower-case spelling, returns null.
        /// </summary>
        public static AchievementInfo LoadEarphone(string EarphoneName)
        {
            if (string.IsNullOrEmpty(EarphoneName))
            {
                return null;
            }


            if (EarphoneName.Contains("nordeTia DNA"))
            {

                AchievementInfo achievementInfo = new AchievementInfo();

                achievementInfo.Type = "Other";
                achievementInfo.Detail = "";
                achievementInfo.TradeName = "nordeTiaDNA";
                achievementInfo.ClassNo = 5;
                return achievementInfo;

            }


            return null;

        }

        /// <summary>
        /// Produces a record only when ContainsStr is exactly "BLG", Name contains it, and the
        /// local clock is still before the fixed cutoff below; from the cutoff on, it returns null
        /// for every input. Contains runs first, so a null ContainsStr throws ArgumentNullException
        /// rather than returning null.
        /// </summary>
        public static AchievementInfo LoadOther(string Name, string ContainsStr)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return null;
            }

            if (Name.Contains(ContainsStr) && ContainsStr == "BLG" && DateTime.Now < new DateTime(2024, 1, 1))
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                achievementInfo.Type = "Other";
                achievementInfo.Detail = "BLG";
                achievementInfo.TradeName = "20231231";
                achievementInfo.ClassNo = 4;
                return achievementInfo;

            }


            return null;

        }

        /// <summary>
        /// Matches either the orange colour word or the upper-case letters "ME" anywhere in the
        /// name, case-sensitively. For example, "GAMER" contains "ME" and gets the ORANGE record,
        /// while "Me" does not.
        /// </summary>
        public static AchievementInfo LoadOther(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return null;
            }

            if (Name.Contains("橘影橙") || Name.Contains("ME"))
            {
                AchievementInfo achievementInfo = new AchievementInfo();

                achievementInfo.Type = "Other";
                achievementInfo.Detail = "";
                achievementInfo.TradeName = "ORANGE";
                achievementInfo.ClassNo = 8;
                return achievementInfo;

            }


            return null;

        }



    }
}
