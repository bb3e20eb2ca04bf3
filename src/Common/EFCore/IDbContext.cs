using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Talrenia.Common.EFCore
{
    /// <summary>
    /// The part of an EF Core DbContext that module logic calls; a DbContext satisfies it as it
    /// stands.
    /// </summary>
    public interface IDbContext
    {
        int SaveChanges();
        EntityEntry Entry(object entity);
    }
}
