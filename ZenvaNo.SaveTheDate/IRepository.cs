/*
 * Asynchronous profile store: list all, fetch or delete by id, and save, with upload on by
 * default.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
    public interface IRepository
    {
        Task<IEnumerable<Profile>> GetAll();
        Task<Profile> GetProfile(int id);
        Task Save(Profile profile, bool upload = true);
        Task Delete(int id);
    }
}
