/*
 * Deserialization targets for the device-enrolment reply: EnrollDeviceResult checks the error
 * array, requires the caching flag, and packs the values into the EnrollDeviceInfo that callers
 * reach through Result.
 */
using System;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class EnrollDeviceResult
    {
        private readonly EnrollDeviceInfo enrollDeviceInfo;

        public EnrollDeviceResult(
            bool? sheetImageCachingAllowed,
            int? sheetImageMaxAgeCeiling = null,
            int? sheetImageMaxAgeFloor = null,
            bool commentingAllowed = false,
            Error[] errors = null)
        {
            errors.ThrowIfPopulated();

            // A reply that omits the caching flag fails here with ArgumentNullException instead of
            // defaulting to false; the max-age limits may stay null.
            if (sheetImageCachingAllowed == null)
            {
                throw new ArgumentNullException(nameof(sheetImageCachingAllowed));
            }

            enrollDeviceInfo = new EnrollDeviceInfo(
                sheetImageCachingAllowed.Value,
                sheetImageMaxAgeCeiling,
                sheetImageMaxAgeFloor,
                commentingAllowed);
        }

        public EnrollDeviceInfo EnrollDeviceInfo => enrollDeviceInfo;
    }

    public sealed class EnrollDeviceResponse
    {
        private readonly EnrollDeviceResult result;

        public EnrollDeviceResponse(EnrollDeviceResult result)
        {
            this.result = result;
        }

        public EnrollDeviceResult Result => result;
    }
}
