using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Collection of all of the console objects required for the application.
    /// </summary>
    public static class ApplicationObjects
    {
        /// <summary>
        /// Hold for the allow reset property
        /// </summary>
        private static bool? allowReset;

        /// <summary>
        /// Allow CommonBase to override an intialized value of a static property
        /// </summary>
        public static bool? AllowReset
        {
            get
            {
                // Null means no choice has been made yet, and every setter below then treats it
                // like false and refuses replacement.
                return allowReset;
            }

            set
            {
                // This is write-once: a second assignment throws even when it repeats the same
                // value. Assigning null leaves it unset, so a later call can still set it.
                if (!allowReset.HasValue)
                {
                    allowReset = value;
                }
                else
                {
                    throw new InvalidOperationException("Exception Allow Reset has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Holder for the Exception Logger
        /// </summary>
        private static IExceptionLogger logger;

        /// <summary>
        /// Hold for the constants object
        /// </summary>
        private static IApplicationConstants applicationConstants;

        /// <summary>
        /// Hold for the messages
        /// </summary>
        private static IDataDictionary dataDictionary;

        /// <summary>
        /// Hold for the central database in single user mode
        /// </summary>
        private static IDatabase applicationDatabase;

        /// <summary>
        /// Hold for the school database in mult-user mode
        /// </summary>
        private static IDatabase schoolDatabase;

        /// <summary>
        /// Holder for temporaryFile manager object
        /// </summary>
        private static ITempFileManager tempFile;

        /// <summary>
        /// Holder for the record locking manager
        /// </summary>
        private static IRecordLocking recordLock;

        /// <summary>
        /// Holder for the application level overrides
        /// </summary>
        private static ApplicationOverrides appOverrides;

        /// <summary>
        /// Exception Logger for the application
        /// </summary>
        public static IExceptionLogger Logger
        {
            get
            {
                return logger;
            }

            set
            {
                // An unset field always accepts a value. Once set, it can only be replaced when
                // AllowReset is true, so AllowReset has to be set before the second assignment.
                // Both null and false block replacement.
                if (logger == null || (allowReset.HasValue && allowReset.Value))
                {
                    // When AllowReset is true this also accepts null, which clears the logger so
                    // readers get null until it is set again.
                    logger = value;
                }
                else
                {
                    throw new InvalidOperationException("Exception logger has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Constants used by the system
        /// </summary>
        public static IApplicationConstants Constants
        {
            get
            {
                return applicationConstants;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (applicationConstants == null || (allowReset.HasValue && allowReset.Value))
                {
                    applicationConstants = value;
                }
                else
                {
                    throw new InvalidOperationException("Application constants has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Messages used by the system
        /// </summary>
        public static IDataDictionary DataDictionary
        {
            get
            {
                return dataDictionary;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (dataDictionary == null || (allowReset.HasValue && allowReset.Value))
                {
                    dataDictionary = value;
                }
                else
                {
                    throw new InvalidOperationException("Application data dictionary has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Reference to main application database
        /// </summary>
        public static IDatabase ApplicationDatabase
        {
            get
            {
                return applicationDatabase;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (applicationDatabase == null || (allowReset.HasValue && allowReset.Value))
                {
                    applicationDatabase = value;
                }
                else
                {
                    throw new InvalidOperationException("Application database has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Reference to the school database
        /// </summary>
        public static IDatabase SchoolDatabase
        {
            get
            {
                return schoolDatabase;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (schoolDatabase == null || (allowReset.HasValue && allowReset.Value))
                {
                    schoolDatabase = value;
                }
                else
                {
                    throw new InvalidOperationException("School database has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Reference to the systems temproary file manager
        /// </summary>
        public static ITempFileManager TempFiles
        {
            get
            {
                return tempFile;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (tempFile == null || (allowReset.HasValue && allowReset.Value))
                {
                    tempFile = value;
                }
                else
                {
                    throw new InvalidOperationException("Tempory File Manager has already been initialized.");
                }
            }
        }
        
        /// <summary>
        /// Reference to the in-memory system applicationd table locking manager
        /// </summary>
        public static IRecordLocking RecordLock
        {
            get
            {
                return recordLock;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (recordLock == null || (allowReset.HasValue && allowReset.Value))
                {
                    recordLock = value;
                }
                else
                {
                    throw new InvalidOperationException("Record Locking Manager has already been initialized.");
                }
            }
        }

        /// <summary>
        /// Reference to the application overrides object
        /// </summary>
        public static ApplicationOverrides Overrides
        {
            get
            {
                return appOverrides;
            }

            set
            {
                // This follows the same write-once rule as Logger, with replacement only when
                // AllowReset is true.
                if (appOverrides == null || (allowReset.HasValue && allowReset.Value))
                {
                    appOverrides = value;
                }
                else
                {
                    throw new InvalidOperationException("Application Overrides has already been initialized.");
                }
            }
        }
    }
}
