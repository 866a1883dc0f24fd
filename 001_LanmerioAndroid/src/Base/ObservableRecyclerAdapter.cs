/*
 * A RecyclerView adapter over an IReadOnlyList whose behaviour comes from delegates. Holders are
 * created either by reflection from CellLayoutId or by CreateViewHolderDelegate, then filled by
 * BindViewHolderDelegate, and clicks go to ClickCallback. When the list also implements
 * INotifyCollectionChanged, its change events are turned into matching RecyclerView range
 * notifications on the main thread. Each bound holder owns a CompositeDisposable that is passed to
 * the bind delegate and disposed on rebind or recycle. DisposeViewHolders returns a handle that
 * detaches from the list and disposes the sets still open.
 */
using Android.Views;

using AndroidX.RecyclerView.Widget;

using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Унифицирует работу с источниками данных и виртуализация отображения элементов списка
    /// </summary>
    /// <typeparam name="TItem">Тип объекта данных</typeparam>
    /// <typeparam name="THolder">Тип ячейки таблицы</typeparam>
    public class ObservableRecyclerAdapter<TItem, THolder> : RecyclerView.Adapter where THolder : RecyclerView.ViewHolder
    {
        private IReadOnlyList<TItem> _dataSource;
        /// <summary>
        /// Keyed by holder instance, so subscriptions made while binding one position are released
        /// before that holder shows another item.
        /// </summary>
        private readonly IDictionary<RecyclerView.ViewHolder, CompositeDisposable> _holderDisposables = new Dictionary<RecyclerView.ViewHolder, CompositeDisposable>();
        /// <summary>
        /// The current source seen as a change notifier, kept so the handler is detached from
        /// exactly the list it was attached to.
        /// </summary>
        private INotifyCollectionChanged _notifier;

        /// <summary>
        /// Делегат генерации представления ячеек
        /// </summary>
        public Action<THolder, TItem, int, CompositeDisposable> BindViewHolderDelegate { get; set; }

        /// <summary>
        /// Связывает ячейку с конкретным файлом макета
        /// </summary>
        /// <remarks>
        /// Альтернативный способ указания шаблонов ячеек через <see cref="CreateViewHolderDelegate"/>
        /// </remarks>
        public int CellLayoutId { get; set; }

        /// <summary>
        /// Калбэк ячейки
        /// </summary>
        public Action<THolder, TItem, int> ClickCallback { get; set; }

        /// <summary>
        /// Источник данных
        /// </summary>
        public IReadOnlyList<TItem> DataSource
        {
            get => _dataSource;
            set
            {
                // When the new value equals the current one (two nulls included), nothing is
                // resubscribed or refreshed.
                if (Equals(_dataSource, value))
                {
                    return;
                }

                if (_notifier != null)
                {
                    _notifier.CollectionChanged -= HandleCollectionChanged;
                }

                _dataSource = value;
                _notifier = value as INotifyCollectionChanged;

                if (_notifier != null)
                {
                    _notifier.CollectionChanged += HandleCollectionChanged;
                }
                
                // A full refresh is used because old and new positions of two different lists have
                // no relation to each other.
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Делегат генерации представления ячеек
        /// </summary>
        public Func<ViewGroup, int, THolder> CreateViewHolderDelegate { get; set; }

        /// <summary>
        /// Номер элементов в источнике
        /// </summary>
        public override int ItemCount => _dataSource?.Count ?? 0;

        /// <summary>
        /// Делегат присвоения типа ячейке
        /// </summary>
        public Func<int, int> GetItemViewTypeDelegate { get; set; }

        /// <summary>
        /// Делегат получения значения идентификатора ячейки
        /// </summary>
        /// <remarks>
        /// Значение должно быть уникально и не изменяться после создания ячейки
        /// </remarks>
        public Func<int, TItem, long> GetItemIdDelegate { get; set; }

        /// <inheritdoc/>
        public override long GetItemId(int position) => GetItemIdDelegate?.Invoke(position, this[position]) ?? 0;

        /// <summary>
        /// Получить значение по индексу
        /// </summary>
        public TItem GetItem(int position) => this[position];
        
        /// <summary>
        /// Индексатор
        /// </summary>
        public TItem this[int position] => _dataSource[position];

        /// <inheritdoc/>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            // Objects that are not RecyclerView.ViewHolder have nothing registered and are
            // ignored.
            base.OnViewRecycled(holder);
            if (holder is not RecyclerView.ViewHolder recyclerHolder)
            {
                return;
            }

            // Releases the bind-time subscriptions as the holder goes back to the pool, and drops
            // the entry so the dictionary does not keep recycled holders.
            if (_holderDisposables.TryGetValue(recyclerHolder, out var disposable))
            {
                disposable.Dispose();
                _holderDisposables.Remove(recyclerHolder);
            }
        }

        /// <inheritdoc/>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The bind delegate is required in every case, including when cells come from
            // CellLayoutId.
            if (BindViewHolderDelegate == null)
            {
                throw new InvalidOperationException("OnBindViewHolder was called but no BindViewHolderDelegate was found");
            }

            // RecyclerView can bind a holder again without recycling it first, so any earlier set
            // is disposed here before a new one replaces it.
            _holderDisposables.TryGetValue(holder, out var disposables);
            disposables?.Dispose();
            disposables = new CompositeDisposable();
            _holderDisposables[holder] = disposables;

            BindViewHolderDelegate((THolder) holder, this[position], position, disposables);
        }

        /// <inheritdoc/>
        public override int GetItemViewType(int position) => GetItemViewTypeDelegate == null ? 0 : GetItemViewTypeDelegate(position);

        /// <inheritdoc/>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            THolder holder;
            
            // A non-zero CellLayoutId takes precedence over CreateViewHolderDelegate; viewType is
            // ignored in this branch, so all cells share one layout.
            if (CellLayoutId != 0)
            {
                var type = typeof(THolder);
                
                // THolder needs a public constructor taking a single View; reflection is used
                // because a generic constraint cannot require such a constructor.
                var constructor = type.GetConstructor(new[] { typeof(View) });
                
                if (constructor == null) 
                {
                    throw new InvalidOperationException("No suitable constructor found for " + type.FullName);
                }
                
                // Passing the parent with attachToRoot false gives correct layout params while
                // leaving the attaching to RecyclerView.
                var view = LayoutInflater.From(parent.Context).Inflate(CellLayoutId, parent, false);
                holder = (THolder) constructor.Invoke(new object[] {view});
            }
            else 
            {
                if (CreateViewHolderDelegate == null)
                {
                    throw new InvalidOperationException("OnCreateViewHolder was called but no CreateViewHolderDelegate or CellLayoutId was found");
                }
                
                holder = CreateViewHolderDelegate(parent, viewType);
            }

            if (holder == null) 
            {
                throw new InvalidOperationException("Could not create a view holder");
            }
            
            // The handler is attached once per created holder and reads AdapterPosition at click
            // time, because the holder is reused for many positions.
            holder.ItemView.Click += (s, e) => OnItemClick(holder, holder.AdapterPosition);

            return holder;
        }

        /// <summary>
        /// Обработчик клика по ячейке
        /// </summary>
        public void OnItemClick(THolder holder, int position)
        {
            // Ignores the click when there is no callback, when the holder has no position
            // (NoPosition), or when the position is past the current end.
            if (ClickCallback == null || position == RecyclerView.NoPosition || position > ItemCount - 1)
            {
                return;
            }

            ClickCallback(holder, GetItem(position), position);
        }
        
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // CollectionChanged can be raised on any thread, so the adapter notification is posted
            // to the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                        break;
                    // Unequal counts are split into changed, removed or inserted parts. For
                    // example, 2 old items at index 5 replaced by 3 new ones gives 1 inserted at 7
                    // and 5–6 changed. Three old replaced by 1 new gives 2 removed from 6 and 1
                    // changed at 5.
                    case NotifyCollectionChangedAction.Replace:
                        var oldItemsCount = e.OldItems?.Count ?? 0;
                        var newItemsCount = e.NewItems?.Count ?? 0;
                        var smallerCount = Math.Min(oldItemsCount, newItemsCount);

                        if (oldItemsCount > smallerCount)
                        {
                            NotifyItemRangeRemoved(e.OldStartingIndex + smallerCount, oldItemsCount - smallerCount);
                        }
                        else if (newItemsCount > smallerCount)
                        {
                            NotifyItemRangeInserted(e.OldStartingIndex + smallerCount, newItemsCount - smallerCount);
                        }

                        if (smallerCount != 0)
                        {
                            NotifyItemRangeChanged(e.OldStartingIndex, smallerCount);
                        }
                        break;
                    // Move, Reset and any other action fall back to a full refresh.
                    default:
                        NotifyDataSetChanged();
                        break;
                }
            });
        }

        /// <summary>
        /// Освободить ресурсы ячеек
        /// </summary>
        private void DisposeViewHoldersInternal()
        {
            if (_notifier != null)
            {
                _notifier.CollectionChanged -= HandleCollectionChanged;
            }

            // Sets still open are disposed; the dictionary entries themselves stay in place.
            foreach (var disposable in _holderDisposables.Values)
            {
                if (!disposable.IsDisposed)
                {
                    disposable.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Освободить ресурсы ячеек
        /// </summary>
        /// <returns>Управление вызовом освобождения отдаётся вызывающему коду.</returns>
        public IDisposable DisposeViewHolders() => Disposable.Create(this, i => i.DisposeViewHoldersInternal());
    }
}
