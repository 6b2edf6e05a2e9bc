namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Base of the start-up steps: Initialize runs OnInitialized, which reports through Update.
    /// </summary>
    public abstract class ApplicationInitializerBase : IApplicationInitializer
    {
        public event UpdateInitializingStates UpdateInitializingStates;

        public void Initialize()
        {
            OnInitialized();
        }

        protected abstract void OnInitialized();

        protected void Update(string message)
        {
            var handler = UpdateInitializingStates;
            if (handler != null) handler(message);
        }
    }
}
