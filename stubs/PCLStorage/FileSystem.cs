// Stands in for PCLStorage: FileSystem.Current.LocalStorage as a folder of the host's file system (System.IO).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        ReplaceExisting = 1
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public interface IFolder
    {
        string Path { get; }

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);

        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);

        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
    }

    public interface IFile
    {
        string Path { get; }

        Task WriteAllTextAsync(string contents);

        Task<string> ReadAllTextAsync();
    }

    public class FileSystem
    {
        /// <summary>The app's files folder; the host may point it elsewhere before first use.</summary>
        public static string LocalStoragePath { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlvoNia");

        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get { return new Folder(LocalStoragePath); }
        }

        sealed class Folder : IFolder
        {
            public Folder(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }

            /// <summary>
            /// The option argument is ignored, so any file of that name is overwritten with empty
            /// text. In PCLStorage that is what ReplaceExisting does, but its other options would
            /// keep the existing file or pick a new name. Those options are not defined in this
            /// stub.
            /// </summary>
            public async Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
            {
                Directory.CreateDirectory(Path);
                var file = new File(System.IO.Path.Combine(Path, desiredName));
                await System.IO.File.WriteAllTextAsync(file.Path, "", cancellationToken);
                return file;
            }

            public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
            {
                var path = System.IO.Path.Combine(Path, name);
                if (!System.IO.File.Exists(path))
                    throw new FileNotFoundException("File not found: " + path, path);
                return Task.FromResult<IFile>(new File(path));
            }

            public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
            {
                var path = System.IO.Path.Combine(Path, name);
                return Task.FromResult(System.IO.File.Exists(path) ? ExistenceCheckResult.FileExists
                    : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
            }
        }

        sealed class File : IFile
        {
            public File(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }

            public Task WriteAllTextAsync(string contents)
            {
                return System.IO.File.WriteAllTextAsync(Path, contents);
            }

            public Task<string> ReadAllTextAsync()
            {
                return System.IO.File.ReadAllTextAsync(Path);
            }
        }
    }
}
