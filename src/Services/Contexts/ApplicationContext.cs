/*
 * Coordinates app startup through one shared context that owns a list of child contexts, here just
 * WorkContext. Initialize starts every child that is not yet initialized and subscribes to its
 * completion event. Each completion unsubscribes its handler, and once all children report
 * initialized, this context marks itself initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Services.Contexts
{
    public class ApplicationContext : BaseContext
    {
        #region Fields

        IList<IContext> _contexts;
        static ApplicationContext _instance;

        #endregion

        #region Props

        /// <summary>
        /// Lazily creates the single instance on first access and reuses it afterwards.
        /// </summary>
        public static ApplicationContext Instance => _instance != null ? _instance : _instance = new ApplicationContext();
        public Boolean IsStartInitialize { get; set; }

        #endregion

        #region Constructor

        ApplicationContext()
        {
            _contexts = new List<IContext>
                        {
                            WorkContext.Instance
                        };
        }

        #endregion

        #region Methods

        public override void Initialize()
        {
            // Stays true until every child has finished, so callers can tell that startup is in
            // progress.
            this.IsStartInitialize = true;

            // если все инициализированы, то защита на входе

            if (this._contexts.All(x => x.IsInitialized))
            {
                // Setting this to true raises this context's own OnInitialized through
                // BaseContext.
                this.IsInitialized = true;
                this.IsStartInitialize = false;

                ClientShoppingCartViewModel.Instance.UpdateData();
                return;
            }

            // если не все инициализированы, запускаем тех кого нужно

            foreach (var item in this._contexts)
            {
                if (!item.IsInitialized)
                {
                    // Subscribing before calling Initialize means a child that finishes
                    // synchronously inside Initialize still reaches the handler.
                    item.OnInitialized += Ctx_OnInitialized;
                    item.Initialize();
                }
            }
        }

        void Ctx_OnInitialized(Object sender, EventArgs e)
        {
            var name = sender.GetType().Name;

            (sender as BaseContext).OnInitialized -= Ctx_OnInitialized;

            // All children are checked, not just the sender, because children may finish in any
            // order.
            if (this._contexts.All(x => x.IsInitialized))
            {
                this.IsInitialized = true;
                this.IsStartInitialize = false;
            }

            return;
        }

        #endregion
    }
}
