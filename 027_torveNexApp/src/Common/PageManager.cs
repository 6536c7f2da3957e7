/*
 * Holds shared page-navigation and lighting-trigger state for the UI as a Stylet property-change
 * source, reached through the static pgm instance. Changing PageIndex or ChildPageIndex also sets
 * IsShowBanner, so the banner follows page moves without separate updates. The IsTrigger
 * properties act as one-shot pulses: setting one to true raises its matching event and then resets
 * it to false. SettingChildPageIndex and IsOpenLight also pass changes to subscribers through
 * events.
 */
using Stylet;
using System;
using System.Windows;

namespace torveNex.App.Common
{
    public class PageManager : PropertyChangedBase
    {
        /// <summary>
        /// Holds the page index in effect before the latest PageIndex change; right after
        /// construction it is 2, because the constructor moves from the field's initial 2 to 0.
        /// </summary>
        public int OldPageIndex = 0;
        /// <summary>
        /// Shared instance created when the type loads; creating it already runs the PageIndex
        /// setter once.
        /// </summary>
        public static PageManager pgm { get; set; } = new PageManager();

        /// <summary>
        /// 页签
        /// </summary>
        int pageIndex = 2;
        /// <summary>
        /// Going through the property rather than the field makes the setter run, since 0 differs
        /// from the initial 2: OldPageIndex becomes 2 and IsShowBanner becomes true.
        /// </summary>
        public PageManager()
        {
            PageIndex = 0;
        }
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                // A same-value assignment returns early, so OldPageIndex keeps its value and no
                // notification fires.
                if (pageIndex == value)
                    return;

                OldPageIndex = pageIndex;
                pageIndex = value;
                NotifyOfPropertyChange(() => PageIndex);
                // Only page 0 shows the banner; for example, moving from 0 to 3 sets OldPageIndex
                // to 0 and hides it.
                if (pageIndex == 0)
                {
                    IsShowBanner = true;
                }
                else
                {
                    IsShowBanner = false;
                }
            }
        }
        bool isShowBanner;
        public bool IsShowBanner
        {
            get { return isShowBanner; }
            set
            {
                if (isShowBanner == value)
                    return;

                isShowBanner = value;
                NotifyOfPropertyChange(() => IsShowBanner);
            }
        }

        int childPageIndex;
        /// <summary>
        /// 子页签
        /// </summary>
        public int ChildPageIndex
        {
            get { return childPageIndex; }
            set
            {
                if (childPageIndex == value)
                    return;


                childPageIndex = value;
                NotifyOfPropertyChange(() => ChildPageIndex);
                // The int is cast to ChildPagEnum; values that match neither case leave
                // IsShowBanner as it was, so the banner keeps whatever the last page or child page
                // set.
                switch ((ChildPagEnum)childPageIndex)
                {
                    case ChildPagEnum.SystemInfo:
                        IsShowBanner = true;
                        break;
                    case ChildPagEnum.MBFanControl:
                        IsShowBanner = false;
                        break;
                }
            }
        }

        public event EventHandler SettingChildPageIndexChangedEvent;
        int settingChildPageIndex;
        public int SettingChildPageIndex
        {
            get { return settingChildPageIndex; }
            set {
                if(settingChildPageIndex == value)
                    return;

                settingChildPageIndex = value;
                NotifyOfPropertyChange(() => SettingChildPageIndex);
                // Listeners are raised after the property notification and get empty args, so they
                // must read SettingChildPageIndex to get the new value.
                SettingChildPageIndexChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 面板灯效是否已经开启
        /// </summary>
        bool isOpenLight = true;
        public bool IsOpenLight
        {
            get { return isOpenLight; }
            set
            {
                if(isOpenLight == value)
                    return;

                isOpenLight = value;
                NotifyOfPropertyChange(() => IsOpenLight);
                // Switching the panel light on or off raises EffectParameterChanged.
                EffectParameterChanged?.Invoke(this, null);
            }
        }


        /// <summary>
        /// 物理按键是否触发 特效参数变化
        /// </summary>
        public event RoutedEventHandler EffectParameterChanged;


        /// <summary>
        /// 是否触发 三区空间计算特效参数变化
        /// </summary>
        bool isTriggerSpaceCalcEffect;
        public bool IsTriggerSpaceCalcEffect
        {
            get { return isTriggerSpaceCalcEffect; }
            set
            {
                if(isTriggerSpaceCalcEffect == value)
                    return;

                isTriggerSpaceCalcEffect = value;
                NotifyOfPropertyChange(() => IsTriggerSpaceCalcEffect);
                // A true assignment raises the event, then the field is forced back to false with
                // a second notification. Code reading the property after the setter always sees
                // false, and the next true assignment fires again. Assigning false while it is
                // already false does nothing.
                if (isTriggerSpaceCalcEffect)
                {
                    SpaceCalcEffectParameterChanged?.Invoke(this, null);
                }
                isTriggerSpaceCalcEffect = false;
                NotifyOfPropertyChange(() => IsTriggerSpaceCalcEffect);
            }
        }
        public event RoutedEventHandler SpaceCalcEffectParameterChanged;


        /// <summary>
        /// 是否触发 炫彩灯特效参数变化
        /// </summary>
        bool isTriggerLightingEffect;
        public bool IsTriggerLightingEffect
        {
            get { return isTriggerLightingEffect; }
            set
            {
                if(isTriggerLightingEffect == value)
                    return;

                isTriggerLightingEffect = value;
                NotifyOfPropertyChange(() => IsTriggerLightingEffect);
                // Same pulse as IsTriggerSpaceCalcEffect, raising LightingEffectParameterChanged
                // with null args.
                if (isTriggerLightingEffect)
                {
                    LightingEffectParameterChanged?.Invoke(this, null);
                }
                isTriggerLightingEffect = false;
                NotifyOfPropertyChange(() => IsTriggerLightingEffect);
            }
        }
        public event RoutedEventHandler LightingEffectParameterChanged;


        /// <summary>
        /// 是否触发 Atmos氛围灯特效参数变化
        /// </summary>
        bool isTriggerAtmosSyncLightingEffect;
        public bool IsTriggerAtmosSyncLightingEffect
        {
            get { return isTriggerAtmosSyncLightingEffect; }
            set
            {
                if (isTriggerAtmosSyncLightingEffect == value)
                    return;

                isTriggerAtmosSyncLightingEffect = value;
                NotifyOfPropertyChange(() => IsTriggerAtmosSyncLightingEffect);
                // Same pulse again; handlers get null args and must not read them.
                if (isTriggerAtmosSyncLightingEffect)
                {
                    AtmosSyncLightingEffectParameterChanged?.Invoke(this, null);
                }
                isTriggerAtmosSyncLightingEffect = false;
                NotifyOfPropertyChange(() => IsTriggerAtmosSyncLightingEffect);
            }
        }
        

        /// <summary>
        /// 是否触发 Atmos氛围灯特效参数变化
        /// </summary>
        public event RoutedEventHandler AtmosSyncLightingEffectParameterChanged;

    }
}
