/*
 * Base class for view models that raise PropertyChanged: SetProperty compares old and new values,
 * stores the new one and raises the event named after the calling property, and does nothing when
 * they are equal.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace evreNia.Notebook.Common.ViewModel
{
    /// <summary>
    /// 笔记本视图模型基类，实现INotifyPropertyChanged接口
    /// </summary>
    public abstract class NotebookViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发属性变更通知
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // No subscribers means no event; the name defaults to the calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 设置属性值并触发变更通知（如果值不同）
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="storage">存储属性值的字段</param>
        /// <param name="value">新值</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>属性是否已更改</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles nulls on both sides, so null to null counts as no change and
            // returns false without notifying.
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
