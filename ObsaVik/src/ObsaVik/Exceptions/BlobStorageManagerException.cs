/*
 * Exception whose only constructor sets a fixed message asking the host project to pass an
 * IBlobStorage instance to LoadBlobStorageManager.
 */
using System;
using System.Linq;


namespace ObsaVik.Exceptions
{
    public class BlobStorageManagerException : Exception
    {
		public BlobStorageManagerException() : base(
			"IBlobStorage manager object is null in ObsaVik.Storage.BlobStorageManager - please pass an instance of it to LoadBlobStorageManager(IBlobStorage manager) from the device's host project!"
		)
		{

		}
    }
}
