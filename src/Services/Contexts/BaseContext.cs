/*
 * Base for contexts that signal completion by setting IsInitialized to true, which notifies
 * OnInitialized subscribers; setting it to false notifies no one.
 */
using System;

namespace QUARENEX.Mobiles.Services.Contexts
{
    public abstract class BaseContext : IContext
    {
        #region Fields

        private Boolean _isInitialized;

        #endregion

        #region Props

        public Boolean IsInitialized
        {
            get { return this._isInitialized; }
            set
            {
                this._isInitialized = value;

                // Fires on every assignment of true, even when the value was already true.
                if (value && this.OnInitialized != null)
                {
                    this.OnInitialized(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler OnInitialized;

        #endregion

        #region Methods

        public abstract void Initialize();

        #endregion
    }
}
