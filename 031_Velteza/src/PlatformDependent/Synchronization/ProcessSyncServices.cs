using System;
using System.IO;
using System.Threading;

namespace Velteza.PlatformDependent.Synchronization
{
    /// <summary>
    /// A lock shared by the processes of one machine.
    /// </summary>
    public interface IProcessSyncService : IDisposable
    {
        /// <summary>
        /// Takes the lock, waiting at most <paramref name="timeout"/>; true when taken.
        /// </summary>
        bool TryAcquire(TimeSpan timeout);

        /// <summary>
        /// Gives the lock back.
        /// </summary>
        void Release();
    }

    /// <summary>
    /// Makes the machine-wide lock of a name, as the operating system provides it.
    /// </summary>
    public interface IProcessSyncServiceFactory
    {
        /// <summary>
        /// The lock named <paramref name="name"/>.
        /// </summary>
        IProcessSyncService Create(string name);
    }

    /// <summary>
    /// Machine-wide locks as named mutexes (Windows).
    /// </summary>
    public class WindowsProcessSyncServiceFactory : IProcessSyncServiceFactory
    {
        /// <inheritdoc />
        public IProcessSyncService Create(string name)
        {
            return new MutexSyncService(@"Global\" + name);
        }

        private sealed class MutexSyncService : IProcessSyncService
        {
            private readonly Mutex mutex;

            public MutexSyncService(string name)
            {
                mutex = new Mutex(false, name);
            }

            public bool TryAcquire(TimeSpan timeout)
            {
                try
                {
                    return mutex.WaitOne(timeout);
                }
                catch (AbandonedMutexException)
                {
                    return true;
                }
            }

            public void Release()
            {
                mutex.ReleaseMutex();
            }

            public void Dispose()
            {
                mutex.Dispose();
            }
        }
    }

    /// <summary>
    /// Machine-wide locks as exclusively opened lock files in the temporary folder (Linux).
    /// </summary>
    public class LinuxProcessSyncServiceFactory : IProcessSyncServiceFactory
    {
        /// <inheritdoc />
        public IProcessSyncService Create(string name)
        {
            return new FileSyncService(Path.Combine(Path.GetTempPath(), name + ".lock"));
        }

        private sealed class FileSyncService : IProcessSyncService
        {
            private readonly string path;
            private FileStream stream;

            public FileSyncService(string path)
            {
                this.path = path;
            }

            public bool TryAcquire(TimeSpan timeout)
            {
                var end = DateTime.UtcNow + timeout;
                while (true)
                {
                    try
                    {
                        stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                        return true;
                    }
                    catch (IOException)
                    {
                        if (DateTime.UtcNow >= end)
                            return false;

                        Thread.Sleep(20);
                    }
                }
            }

            public void Release()
            {
                stream?.Dispose();
                stream = null;
            }

            public void Dispose()
            {
                Release();
            }
        }
    }
}
