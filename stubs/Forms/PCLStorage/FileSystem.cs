// Stand-in for PCLStorage: FileSystem.Current.LocalStorage is a real folder, $SWITCHAPP_STORAGE when set (read at each
// use), else ~/.local/share/SwitchApp. The work is done before each Task is returned, so callers may block on .Result
// from any thread.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum ExistenceCheckResult { NotFound, FileExists }

    /// <summary>
    /// Only ReplaceExisting is defined here, so CreateFileAsync never checks the option it is
    /// given; PCLStorage also has GenerateUniqueName, FailIfExists and OpenIfExists.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting }

    public interface IFile
    {
        Task DeleteAsync();
    }

    public interface IFolder
    {
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public sealed class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new LocalFolder(Environment.GetEnvironmentVariable("SWITCHAPP_STORAGE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SwitchApp"));
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => Run(() => File.ReadAllText(((LocalFile)file).Path));

        public static Task WriteAllTextAsync(this IFile file, string contents) => Run(() => { File.WriteAllText(((LocalFile)file).Path, contents); return true; });

        // A task already finished with the result, or failed with the exception.
        internal static Task<T> Run<T>(Func<T> work)
        {
            try { return Task.FromResult(work()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }
    }

    sealed class LocalFile : IFile
    {
        internal LocalFile(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public Task DeleteAsync() => FileExtensions.Run(() =>
        {
            if (!File.Exists(Path))
                throw new Exceptions.FileNotFoundException("File does not exist: " + Path);
            File.Delete(Path);
            return true;
        });
    }

    sealed class LocalFolder : IFolder
    {
        readonly string path;

        internal LocalFolder(string path)
        {
            this.path = Directory.CreateDirectory(path).FullName;
        }

        /// <summary>
        /// A folder with this name gives NotFound here, because only files are looked for;
        /// PCLStorage reports it as FolderExists, a value this enum does not have.
        /// </summary>
        public Task<ExistenceCheckResult> CheckExistsAsync(string name) =>
            Task.FromResult(File.Exists(Path.Combine(path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);

        public Task<IFile> GetFileAsync(string name) => FileExtensions.Run<IFile>(() =>
        {
            var file = Path.Combine(path, name);
            return File.Exists(file) ? new LocalFile(file) : throw new Exceptions.FileNotFoundException("File does not exist: " + file);
        });

        // ReplaceExisting: the file is created empty, or emptied when it exists.
        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option) => FileExtensions.Run<IFile>(() =>
        {
            var file = Path.Combine(path, desiredName);
            File.WriteAllBytes(file, new byte[0]);
            return new LocalFile(file);
        });
    }
}

namespace PCLStorage.Exceptions
{
    public class FileNotFoundException : System.IO.FileNotFoundException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
