/*
 * Initialize and Dispose visit the contexts in the order they were passed to the constructor.
 * IsLoaded becomes true and Loaded fires only after every context has initialized, so if one
 * context throws, the manager stays unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Holds the application's contexts. The manager created last is the one GetContextManager
    /// hands out; Initialize initializes each context with it.
    /// </summary>
    public class ContextManager : IContextManager, IDisposable
    {
        private static ContextManager _current;
        private readonly List<IContext> _contexts;

        public ContextManager(params IContext[] contexts)
        {
            _contexts = new List<IContext>(contexts);
            _current = this;
        }

        public event EventHandler Loaded;

        public bool IsLoaded { get; private set; }

        public static T GetContextManager<T>() where T : ContextManager
        {
            // Gives null when no manager has been constructed yet or the last one constructed is
            // not a T.
            return _current as T;
        }

        public T GetContext<T>() where T : class, IContext
        {
            // If several contexts are of type T, the first in constructor order wins; if none is,
            // the result is null.
            return _contexts.OfType<T>().FirstOrDefault();
        }

        public void Initialize()
        {
            foreach (var context in _contexts)
            {
                context.Initialize(this);
            }
            IsLoaded = true;
            if (Loaded != null) Loaded(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            // Dispose leaves _current as it is, so GetContextManager keeps returning this disposed
            // manager until another one is constructed.
            foreach (var context in _contexts.OfType<IDisposable>())
            {
                context.Dispose();
            }
        }
    }
}
