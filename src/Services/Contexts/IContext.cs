using System;

namespace QUARENEX.Mobiles.Services.Contexts
{
    /// <summary>
    /// Describes all the methods to be used by the different contexts present on the Application
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Consumers check this before subscribing to OnInitialized, as SplashActivity does.
        /// </summary>
        bool IsInitialized { get; set; }

        void Initialize();

        /// <summary>
        /// Raised when Initialize finishes.
        /// </summary>
        event EventHandler OnInitialized;
    }
}
