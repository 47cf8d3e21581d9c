using Sysavan.Core.Applications;
using Sysavan.DataAccess;
using Sysavan.Domain.Genuines;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Genuines;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.Services
{
    /// <summary>
    /// Implementation of the <see cref="IGenuineService"/> that provides methods to check and manage genuine-related tasks.
    /// </summary>
    public class GenuineService : IGenuineService
    {
        // Constant for PackageName
        private const string packageName = "com.jaltelio.sysavan";

        // Dependencies
        private readonly IGenuineApi _genuineApi;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        private readonly IRepository _repository;
        private readonly IServiceResponseHandler _serviceResponseHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenuineService"/> class with the specified dependencies.
        /// </summary>
        /// <param name="genuineApi">The API for genuine-related operations.</param>
        /// <param name="repository">The repository for data access.</param>
        /// <param name="serviceResponseHandler">The handler for service responses.</param>
        /// <param name="internetReachabilityChecker">The checker for internet reachability.</param>
        public GenuineService(
            IGenuineApi genuineApi,
            IRepository repository,
            IServiceResponseHandler serviceResponseHandler,
            InternetReachabilityChecker internetReachabilityChecker)
        {
            _genuineApi = genuineApi;
            _repository = repository;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// Checks if the game is running on a genuine environment and returns a corresponding error if any.
        /// </summary>
        /// <returns>
        /// A nullable <see cref="GenuineError"/> indicating if there's a genuine-related error; otherwise, null.
        /// </returns>
        public GenuineError? Check()
        {
            // The checks run in a fixed order and the first failure wins, so a device failing
            // several checks reports only the earliest one. The lock-file check is last because it
            // writes to the repository on first run; a run that fails an earlier check never
            // stores a device id.
            if (EmulatorDetector.IsRunOnEmulator())
            {
                return GenuineError.RunOnEmulator;
            }

            // A null hash skips the hash comparison, leaving only the application identifier
            // check. Any non-null hash must equal the fixed constant below.
            var signatureHashCode = SignatureValidator.GetSignatureHashCode();

            // An identifier mismatch alone yields InvalidSignature, even when the hash matches or
            // is null.
            if (Application.identifier != packageName ||
                (signatureHashCode != null &&
                signatureHashCode != -1948958640))
            {
                return GenuineError.InvalidSignature;
            }

            // This check only applies on Android. It always passes on other platforms.
            if (IsPersistentDataPathInvalid())
            {
                return GenuineError.RunByCloner;
            }

            if (!IsLockFileValid())
            {
                return GenuineError.NoValidLockFile;
            }

            return null;
        }

        /// <summary>
        /// Checks if the game is running on a genuine environment, then submits a genuine error using the specified attributes.
        /// </summary>
        /// <param name="callback">The callback function to handle the result of checking and submitting a genuine error.</param>
        /// <returns>
        /// An <see cref="IEnumerator"/> representing the asynchronous operation.
        /// </returns>
        public IEnumerator CheckThenSubmitGenuineError(Action<ServiceResponse<GenuineServiceOutput>> callback)
        {
            // Without an error, the call succeeds locally and never touches the network or the
            // API.
            var genuineError = Check();
            if (genuineError is null)
            {
                // Here error is null and quitIfNotGenuine is always false.
                var output = new GenuineServiceOutput
                {
                    error = genuineError,
                    quitIfNotGenuine = false
                };
                callback.Invoke(ServiceResponse<GenuineServiceOutput>.CreateSucceededResponse(output));
                yield break;
            }

            // Reachability is only checked once there is an error to report. Offline, the caller
            // gets an unreachable response and the error is not stored or retried here.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<GenuineServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }


            // genuineError.Value cannot throw here, because the null case returned above.
            yield return _genuineApi.SubmitError(
                SystemInfo.deviceUniqueIdentifier,
                genuineError.Value,
                apiResponse =>
                {
                    // Output stays null when the API call fails. The response handler receives the
                    // null and builds the failed response from apiResponse.
                    GenuineServiceOutput output = null;
                    if (apiResponse.isSucceeded)
                    {
                        output = new GenuineServiceOutput
                        {
                            error = genuineError,
                            quitIfNotGenuine = apiResponse.payload.quitIfNotGenuine
                        };
                    }

                    var serviceResponse = _serviceResponseHandler.Handle(apiResponse, output);
                    callback.Invoke(serviceResponse);
                });
        }

        /// <summary>
        /// Submits a genuine error using the specified attributes.
        /// </summary>
        /// <param name="deviceId">The device's unique identifier.</param>
        /// <param name="error">The <see cref="GenuineError"/> to submit.</param>
        /// <param name="callback">The callback function to handle the result of submitting the genuine error.</param>
        /// <returns>
        /// An <see cref="IEnumerator"/> representing the asynchronous operation.
        /// </returns>
        public IEnumerator SubmitGenuineError(string deviceId, GenuineError error, Action<ServiceResponse<GenuineServiceOutput>> callback)
        {
            // This method does not run Check. Unlike CheckThenSubmitGenuineError, the output's
            // error field is left unset and only quitIfNotGenuine is filled.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<GenuineServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }
            
            yield return _genuineApi.SubmitError(
                deviceId,
                error,
                apiResponse =>
                {
                    GenuineServiceOutput output = null;
                    if (apiResponse.isSucceeded)
                    {
                        output = new GenuineServiceOutput
                        {
                            quitIfNotGenuine = apiResponse.payload.quitIfNotGenuine
                        };
                    }

                    var serviceResponse = _serviceResponseHandler.Handle(apiResponse, output);
                    callback.Invoke(serviceResponse);
                });
        }

        /// <summary>
        /// Validates the lock file to ensure it contains the correct device ID.
        /// </summary>
        /// <returns>
        /// True if the lock file is valid and contains the correct device ID; otherwise, false.
        /// </returns>
        private bool IsLockFileValid()
        {
            // Any exception from the repository is logged and the file counts as invalid, so Check
            // reports NoValidLockFile.
            try
            {
                // Only the first stored DeviceId is compared. Any further rows are ignored.
                var deviceId = _repository.GetAll<DeviceId>().FirstOrDefault();
                // When no row exists yet, the current device is recorded and the check passes. On
                // a fresh repository the first run is therefore always valid.
                if (deviceId is null)
                {
                    deviceId = new DeviceId
                    {
                        id = SystemInfo.deviceUniqueIdentifier
                    };
                    _repository.Insert(deviceId);

                    return true;
                }

                // This is a plain string comparison, so any change in the reported identifier
                // fails the check.
                return deviceId.id == SystemInfo.deviceUniqueIdentifier;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Checks on Android whether the persistent data path holds a different number of dots
        /// than the expected package name, which indicates a modified bundle identifier.
        /// </summary>
        /// <returns>
        /// True if the persistent data path is invalid; false otherwise.
        /// </returns>
        private bool IsPersistentDataPathInvalid()
        {
            // Non-Android platforms always pass.
            if (Application.platform != RuntimePlatform.Android)
            {
                return false;
            }

            var persistentDataPath = Application.persistentDataPath;
            // Dots are counted across the whole path, not just the package segment, so a dot
            // anywhere else in the path also fails the check. For example, a package name with 2
            // dots needs exactly 2 dots in the path: ".../com.x.y/files" passes, while
            // ".../com.x.y.z/files" has 3 and fails.
            var count0 = persistentDataPath.Count(c => c == '.');
            var count1 = packageName.Count(c => c == '.');

            return count0 != count1;
        }
    }
}
