/*
 * Keeps a set of once-only flags in a single OneTimeRun record, so each first-time step can be
 * told apart from later calls. The constructor loads the first stored record, or inserts a new one
 * if none is found. Each CheckIf method then reads its flag from that held instance, sets the flag
 * and writes the instance back through the repository. ClearCache swaps in a new record under the
 * same entityId, so the flags return to their default values.
 */
using Sysavan.DataAccess;
using Sysavan.Domain.OneTimeRuns;
using System.Linq;


namespace Sysavan.Services
{
    public class OneTimeRunService : IOneTimeRunService
    {
        private readonly IRepository _repository;
        /// <summary>
        /// This is the one shared instance behind every check. After construction the repository is
        /// only written to, never read again.
        /// </summary>
        private OneTimeRun _oneTimeRun;


        public OneTimeRunService(IRepository repository)
        {
            _repository = repository;

            _oneTimeRun = _repository.GetAll<OneTimeRun>().FirstOrDefault();

            if (_oneTimeRun == null)
            {
                _oneTimeRun = new();

                _repository.Insert(_oneTimeRun);
            }
        }


        /// <summary>
        /// Returns true only while hadGameHub is unset. The flag is set and stored before
        /// returning, so a second call on this service gets false. The other CheckIf methods follow
        /// the same pattern, each with its own flag.
        /// </summary>
        public bool CheckIfGameHub()
        {
            if (_oneTimeRun.hadGameHub)
                return false;

            _oneTimeRun.hadGameHub = true;

            _repository.Update(_oneTimeRun);

            return true;
        }

        public bool CheckIfHomePageUI()
        {
            if (_oneTimeRun.hadHomePageUI)
                return false;

            _oneTimeRun.hadHomePageUI = true;

            _repository.Update(_oneTimeRun);

            return true;
        }

        public bool CheckIfSentInstallerName()
        {
            if (_oneTimeRun.hadSentInstallerName)
                return false;

            _oneTimeRun.hadSentInstallerName = true;

            _repository.Update(_oneTimeRun);

            return true;
        }

        public bool CheckIfStartupData()
        {
            if (_oneTimeRun.hadStartupData)
                return false;

            _oneTimeRun.hadStartupData = true;

            _repository.Update(_oneTimeRun);

            return true;
        }

        public bool CheckIfStartupUI()
        {
            if (_oneTimeRun.hadStartupUI)
                return false;

            _oneTimeRun.hadStartupUI = true;

            _repository.Update(_oneTimeRun);

            return true;
        }

        public void ClearCache()
        {
            var id = _oneTimeRun.entityId;

            _oneTimeRun = new();

            // Copying the id back makes the new instance refer to the same record the constructor
            // loaded or inserted.
            _oneTimeRun.entityId = id;

            _repository.Update(_oneTimeRun);
        }
    }
}
