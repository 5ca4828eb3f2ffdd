/*
 * Creates one instance of each data service when it is constructed and exposes them through
 * read-only properties, so callers share the same service objects through one manager.
 */
namespace Forms.Data.Services
{
    public class ServiceManager
    {
        private FormsService _formsService;
        private ConfigurationService _configurationService;
        private SyncManager _syncManager;
        private FileService _filesService;
        private SystemService _systemService;
        private JobService _jobService;
        private CollectionService _collectionService;

        public FormsService Forms
        {
            get { return _formsService; }
        }

        public ConfigurationService Configuration
        {
            get { return _configurationService; }
        }

        public SyncManager Sync
        {
            get { return _syncManager; }
        }

        public FileService Files
        {
            get { return _filesService; }
        }

        /// <summary>
        /// Because this property is named System, it hides the System namespace inside this class;
        /// code here must write global::System to reach that namespace.
        /// </summary>
        public SystemService System
        {
            get { return _systemService; }
        }

        public JobService Job
        {
            get { return _jobService; }
        }

        public CollectionService Collections
        {
            get { return _collectionService; }
        }


        public ServiceManager()
        {
            _configurationService = new ConfigurationService();
            _formsService = new FormsService();
            _filesService = new FileService();
            _systemService = new SystemService();
            _jobService = new JobService();
            _collectionService = new CollectionService();

            // Kept last so that every other service field is already set when this manager is
            // handed to SyncManager.
            _syncManager = new SyncManager(this);
        }
    }
}
