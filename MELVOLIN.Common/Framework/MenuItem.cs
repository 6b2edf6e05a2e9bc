/*
 * Models one node of a menu tree with bindable properties. Each setter hands the property
 * selector, its backing field and the new value to the base class's PropertyChangedCore. Callers
 * find nodes by name through Find or the string indexer, which search this item and then its
 * descendants.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using MELVOLIN.Common.Framework.Input;

namespace MELVOLIN.Common.Framework
{
	public class MenuItem : ContextObject, ICompositeMenu
	{
        ICommand _command;
        object _commandParameter;
        KeyGesture _hotKey;
        object _icon;
        bool _isCheckable;
        bool _isChecked;
        bool _isEnabled;
        bool _isSeparator;
        ObservableCollection<IMenu> _items;
        string _name;

        public MenuItem()
            : this(string.Empty)
        { }

        /// <summary>
        /// IsEnabled starts true and Items starts as an empty collection, so a new item is enabled
        /// and Find can walk its children at once; the default constructor passes an empty name.
        /// </summary>
        public MenuItem(string name)
        {
            IsEnabled = true;
            Items = new ObservableCollection<IMenu>();
            Name = name;
        }

        [Changeable]
        public object Icon
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _icon; }
            set { PropertyChangedCore(() => Icon, ref _icon, value); }
        }

        [Changeable]
        public ObservableCollection<IMenu> Items
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _items; }
            set { PropertyChangedCore(() => Items, ref _items, value); }
        }

        [Changeable]
		public string Name
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return _name; }
            set { PropertyChangedCore(() => Name, ref _name, value); }
		}

        [Changeable]
        public bool IsCheckable
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _isCheckable; }
            set { PropertyChangedCore(() => IsCheckable, ref _isCheckable, value);  }
        }

        [Changeable]
        public bool IsChecked
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _isChecked; }
            set { PropertyChangedCore(() => IsChecked, ref _isChecked, value); }
        }

        [Changeable]
        public bool IsEnabled
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _isEnabled; }
            set { PropertyChangedCore(() => IsEnabled, ref _isEnabled, value); }
        }

        [Changeable]
        public KeyGesture HotKey
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return _hotKey; }
            set { PropertyChangedCore(() => HotKey, ref _hotKey, value); }
		}

        [Changeable]
        public ICommand Command
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _command; }
            set { PropertyChangedCore(() => Command, ref _command, value); }
        }

        [Changeable]
        public object CommandParameter
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _commandParameter; }
            set { PropertyChangedCore(() => CommandParameter, ref _commandParameter, value); }
        }

        [Changeable]
        public bool IsSeparator
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _isSeparator; }
            set { PropertyChangedCore(() => IsSeparator, ref _isSeparator, value); }
        }

        /// <summary>
        /// Depth-first, pre-order search: this item is tested first with a case-sensitive
        /// string.Equals, then each child that implements ICompositeMenu, in list order. Children
        /// that are only IMenu are not searched. A null name returns null; an empty name matches an
        /// item built with the default constructor. Items must not be null, because OfType would
        /// throw.
        /// </summary>
        public IMenu Find(string name)
        {
            if (name == null)
            {
                return null;
            }

            if (Name != null && Name.Equals(name))
            {
                return this;
            }

            // Example: for A containing B, which contains C, Find("C") on A tests A, recurses into
            // B, tests B, then returns C; FirstOrDefault stops at the first non-null result, so
            // later siblings are not searched.
            return Items.OfType<ICompositeMenu>().Select(_ => _.Find(name)).FirstOrDefault(_ => _ != null);
        }

        /// <summary>
        /// Read-only shortcut for Find; returns null rather than throwing when no node matches.
        /// </summary>
        public IMenu this[string name]
        {
            get { return Find(name); }
        }

		/// <summary>
		/// Returns Name as it stands, which can be null or empty.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
    }
}
