/*
 * Base class for services that own disposable resources: subclasses add them to the public
 * DisposeBag, and disposing the service disposes that bag at most once.
 */
using System;

using DORTALIX;

namespace Renledor.Services
{
    public abstract class DisposingService : IDisposable
    {
        #region Fields

        private bool _disposedValue;

        public readonly DisposeBag DisposeBag = new DisposeBag();

        #endregion

        #region Construction

        protected DisposingService()
        {

        }

        #endregion

        #region IDisposable implementation

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the bag is disposed only once.
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                DisposeBag.Dispose();
            }

            _disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
