/*
 * Collects IDisposable objects and disposes them together exactly once; Add and Dispose share one
 * lock, so an item added after disposal is disposed immediately rather than stored.
 */
using System;
using System.Collections.Generic;

namespace DORTALIX
{
	public class DisposeBag : IDisposable
	{
		private bool _disposed;
		private readonly object _syncRoot = new Object();

		private List<IDisposable> _disposables = new List<IDisposable> (0);

		public DisposeBag () { }

		public void Add(IDisposable disposable) {

			lock (_syncRoot) {

				if (_disposed) {
					disposable.Dispose ();
				} else {
					_disposables.Add (disposable);
				}
			}
		}

		protected void Dispose(Boolean disposing) {

			lock (_syncRoot) {
				if (!_disposed) {

					_disposed = true;

					if (disposing) {

						foreach (IDisposable disposable in _disposables) {

							// Exceptions are swallowed per item so one failing Dispose doesn't
							// skip the rest.
							try {
								disposable.Dispose ();
							} catch (Exception) {
								// ignored
							}
						}
							
						_disposables = null;
					}
				}
			}
		}

		public void Dispose() {
			Dispose (true);
			GC.SuppressFinalize (this);
		}
	}
}
