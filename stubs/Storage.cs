// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame does not have: one storage
// device backed by a folder of this machine (Pioneerz/ under the user's local application data);
// each container is a sub-folder of it and each file a real file.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string root;

        private StorageDevice(string root)
        {
            this.root = root;
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Pioneerz");
            return Done(new StorageDevice(root), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StorageResult)result).value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(root, displayName);
            Directory.CreateDirectory(folder);
            return Done(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StorageResult)result).value;
        }

        private static IAsyncResult Done(object value, AsyncCallback callback, object state)
        {
            StorageResult result = new StorageResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// The work is done at once, so the result is complete and its handle already signalled.
        /// </summary>
        private class StorageResult : IAsyncResult
        {
            internal readonly object value;
            private readonly object state;
            private readonly ManualResetEvent handle = new ManualResetEvent(true);

            internal StorageResult(object value, object state)
            {
                this.value = value;
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return handle; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(folder, file), fileMode);
        }

        public void Dispose()
        {
        }
    }
}
