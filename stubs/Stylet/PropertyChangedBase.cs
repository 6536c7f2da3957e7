// Stand-in for Stylet's PropertyChangedBase, BindableCollection<T>, IObservableCollection<T> and LabelledValue<T>.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Stylet
{
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells bindings that every property changed.</summary>
        public virtual void Refresh() => NotifyOfPropertyChange(string.Empty);

        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = "") => OnPropertyChanged(propertyName);

        public virtual void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property) => NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);

        protected virtual bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            NotifyOfPropertyChange(propertyName);
            return true;
        }

        /// <summary>Raises PropertyChanged; overrides must call the base to keep it raised.</summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        void AddRange(IEnumerable<T> items);
        void RemoveRange(IEnumerable<T> items);
    }

    /// <summary>An ObservableCollection whose changes run on the UI thread, with ranges raising one Reset.</summary>
    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        private bool notifying = true;

        public BindableCollection() { }

        public BindableCollection(IEnumerable<T> collection) : base(collection) { }

        protected override void InsertItem(int index, T item) => Execute.OnUIThreadSync(() => base.InsertItem(index, item));

        protected override void SetItem(int index, T item) => Execute.OnUIThreadSync(() => base.SetItem(index, item));

        protected override void RemoveItem(int index) => Execute.OnUIThreadSync(() => base.RemoveItem(index));

        protected override void ClearItems() => Execute.OnUIThreadSync(() => base.ClearItems());

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (notifying)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (notifying)
                base.OnPropertyChanged(e);
        }

        public virtual void AddRange(IEnumerable<T> items) => Range(() =>
        {
            foreach (var item in items)
                base.InsertItem(Count, item);
        });

        public virtual void RemoveRange(IEnumerable<T> items) => Range(() =>
        {
            foreach (var item in items.ToList())
            {
                int index = IndexOf(item);
                if (index >= 0)
                    base.RemoveItem(index);
            }
        });

        private void Range(Action change) => Execute.OnUIThreadSync(() =>
        {
            notifying = false;
            try { change(); }
            finally { notifying = true; }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        });
    }

    /// <summary>A value with a label to show for it (e.g. a message-box button).</summary>
    public class LabelledValue<T> : PropertyChangedBase
    {
        private string label;
        private T value;

        public LabelledValue(string label, T value)
        {
            this.label = label;
            this.value = value;
        }

        public string Label { get => label; set => SetAndNotify(ref label, value); }

        public T Value { get => value; set => SetAndNotify(ref this.value, value); }

        public override string ToString() => Label;
    }
}
