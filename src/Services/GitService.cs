using System.Reflection;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Services
{
    /// <summary>
    /// Source version of this app build and of the store's backend, shown on the settings screen.
    /// </summary>
    public class GitService
    {
        static GitService _instance;

        public static GitService Instance => _instance ?? (_instance = new GitService());

        public string CurrentAppBranch { get; private set; }
        public string CurrentBackendBranch { get; private set; }

        GitService()
        {
        }

        public async void UpdateCurrentAppBranch()
        {
            CurrentAppBranch = typeof(GitService).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

            // The splash screen calls this before its base OnCreate creates the store client, so
            // the backend query waits for the next turn of the UI loop.
            await Task.Yield();

            if (StoreClient.HasInstance())
            {
                var branch = await StoreClient.Instance.GetBackendGitBranch();
                CurrentBackendBranch = branch?.GitInfo;
            }
        }
    }
}
