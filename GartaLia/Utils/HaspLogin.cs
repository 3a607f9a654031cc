/*
 * Checks a HASP hardware license by logging in to a fixed feature, then reading year, month and
 * day words from the key's read-only memory and validating them as a maintenance date. Each
 * failing step returns false and fills the caller's error string with a message that ends with a
 * retry question. One static Hasp instance is shared by all calls, and Logout runs only after a
 * successful login.
 */
using Aladdin.HASP;
using NLog;

namespace GartaLia.Utils
{
    class HaspLogin
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This is the shared handle bound to feature 3; Login, GetFile and every field read go
        /// through it.
        /// </summary>
        private static readonly Hasp hasp = new Hasp(HaspFeature.FromFeature(3));

        /// <summary>
        /// These are word indices into the read-only file; ReadField multiplies them by two to get
        /// byte offsets.
        /// </summary>
        private static readonly int posYear = 2;
        private static readonly int posMonth = 3;
        private static readonly int posDay = 4;

        public static bool Login(ref string error)
        {
            logger.Debug("Executing HASP login");
            // Login must succeed before GetFile and the reads are used; a failing status is turned
            // into readable text for the caller.
            HaspStatus status = hasp.Login("<HASP_VENDOR_CODE>");

            if (status != HaspStatus.StatusOk)
            {
                logger.Error("HASP login failed with error code={0}", status);
                error = BuildErrorMessage(ConvertStatusCodeToErrorMessage(status));
                return false;
            }

            logger.Debug("HASP login OK, validating maintainance date");
            var result = ReadAndValidateMaintainanceDate(ref error);
            logger.Debug("Maintainance date validation result={0}", result);
            // Logout runs whether or not the date check passed, so the handle is released after
            // every successful login.
            hasp.Logout();
            return result;
        }

        private static bool ReadAndValidateMaintainanceDate(ref string error)
        {
            ushort year = 0, month = 0, day = 0;
            HaspFile readOnlyFile = hasp.GetFile(HaspFileId.ReadOnly);
            // The && chain stops at the first failed read, which keeps that read's error message
            // and skips validation.
            return ReadField(readOnlyFile, posYear, ref year, ref error) &&
                ReadField(readOnlyFile, posMonth, ref month, ref error) &&
                ReadField(readOnlyFile, posDay, ref day, ref error) &&
                ValidateMaintainanceDate(year, month, day, ref error);
        }

        private static bool ValidateMaintainanceDate(ushort year, ushort month, ushort day, ref string error)
        {
            // The range check comes first: a year outside the fixed bounds, a month outside 1–12
            // or a day outside 1–31 counts as corruption. For example, month 13 fails here before
            // the expiry test runs.
            if (2000 > year || 2050 < year || 1 > month || 12 < month || 1 > day || 31 < day)
            {
                logger.Error("Read corrupted maintenance date: {0}.{1}.{2}", day, month, year);
                error = BuildErrorMessage("maintenance date has corrupted format");
                return false;
            }
            else if (2019 > year || (2019 == year && 10 > month) || (10 == month && 1 > day))
            {
                logger.Warn("Maintenance date expired ({0}.{1}.{2})", day, month, year);
                error = BuildErrorMessage("Your maintenance has expired.\n" +
                    $"Your maintenance date: {day}.{month}.{year}\n" +
                    $"Required maintenance date: {1}.{10}.{2019}");
                return false;
            }
            return true;
        }

        private static bool ReadField(HaspFile file, int pos, ref ushort cell, ref string error)
        {
            // Each field is a 16-bit word, so word index 2 (the year) starts at byte 4; the ushort
            // read fills the two bytes at that position.
            file.FilePos = pos * 2;
            HaspStatus status = file.Read(ref cell);

            if (status != HaspStatus.StatusOk)
            {
                logger.Error("HASP read from pos={0} failed with error code={1}", pos, status);
                error = BuildErrorMessage(ConvertStatusCodeToErrorMessage(status));
                return false;
            }
            return true;
        }

        private static string ConvertStatusCodeToErrorMessage(HaspStatus status)
        {
            // Several statuses share one message, and any status not listed falls through to a
            // generic text.
            switch (status)
            {
                case HaspStatus.FeatureNotFound:
                    return "cannot find requested feature";
                case HaspStatus.FeatureNotImplemented:
                case HaspStatus.NotImplemented:
                    return "the requested feature type is not available";
                case HaspStatus.TooManyOpenFeatures:
                    return "too many open handles";
                case HaspStatus.InvalidAddress:
                case HaspStatus.NotEnoughMemory:
                    return "out of memory";
                case HaspStatus.InvalidVendorCode:
                    return "invalid vendor code";
                case HaspStatus.DriverNotFound:
                    return "driver not installed";
                case HaspStatus.DriverTooOld:
                    return "old driver installed";
                case HaspStatus.TerminalServiceDetected:
                    return "program is running remotely on a Terminal Server";
                case HaspStatus.InvalidHandle:
                    return "invalid input handle";
                case HaspStatus.InvalidFile:
                    return "unrecognized file identifier";
                case HaspStatus.ContainerNotFound:
                    return "required key not found";
                default:
                    return "unrecognized error";
            }
        }

        private static string BuildErrorMessage(string message)
        {
            // Wraps every message in a fixed product prefix and ends it with a retry question.
            return $"JALRIBEX - HASP - {message}. Retry?";
        }
    }
}
