/*
 * Stores objects as JSON text files in PCLStorage's app-local folder, one file per name. SaveAsync
 * overwrites any existing file and reports every failure as false. LoadAsync returns the type's
 * default value (null for reference types, zero for numbers) when the file is missing or anything
 * fails, so a caller cannot tell a missing file from an unreadable one.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;

namespace Renledor.Services
{
    public class PclStorageLocalDataService : ILocalDataService
    {
        public PclStorageLocalDataService()
        {
        }

        public async Task<bool> SaveAsync<T>(string name, T item)
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            try
            {
                // ReplaceExisting overwrites a file with the same name rather than failing or
                // creating a second one.
                IFile file = await folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
                string json = JsonConvert.SerializeObject(item);
                await file.WriteAllTextAsync(json);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task<T> LoadAsync<T>(string name)
        {
            IFolder folder = FileSystem.Current.LocalStorage;

            try
            {
                var result = await folder.CheckExistsAsync(name);
                // A missing file yields the default value without throwing.
                if(result == ExistenceCheckResult.NotFound)
                {
                    return default(T);
                }

                IFile file = await folder.GetFileAsync(name);
                string json = await file.ReadAllTextAsync();
                return JsonConvert.DeserializeObject<T>(json);
            } 
            catch (Exception)
            {
                // Also covers files whose JSON cannot be read as T.
                return default(T);
            }
        }
    }
}
