using Microsoft.EntityFrameworkCore;
using TrackIt.Core.BOM.Administration;
using TrackIt.Core.Configuration;

namespace TrackIt.Core.DataAccess
{
    /// <summary>
    /// The Entity Framework model of the store: technicians, users and their sessions. The nested
    /// objects are owned types, stored as columns of their owner.
    /// </summary>
    internal sealed class SessionManagementContext : DbContext
    {
        /// <summary>Gets the technicians.</summary>
        public DbSet<Technician> Technicians { get; set; }

        /// <summary>Gets the self-service users.</summary>
        public DbSet<User> Users { get; set; }

        /// <summary>Gets the open sessions.</summary>
        public DbSet<UserSession> UserSessions { get; set; }

        /// <summary>
        /// Uses the SQLite database of the settings file's <c>DataAccess</c> connection string.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(ConfigurationReader.Root.Element("DataAccess").Attribute("ConnectionString").Value);
        }

        /// <summary>
        /// Maps the nested objects as owned types and the sessions to their technician or user.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Technician>(technician =>
            {
                technician.OwnsOne(t => t.Email);
                technician.Navigation(t => t.Email).IsRequired();
                technician.OwnsOne(t => t.LicenseType);
                technician.Navigation(t => t.LicenseType).IsRequired();
                technician.HasMany(t => t.UserSessions).WithOne(s => s.Technician);
            });
            modelBuilder.Entity<User>(user =>
            {
                user.OwnsOne(u => u.Email);
                user.OwnsOne(u => u.SelfService, selfService =>
                {
                    selfService.OwnsOne(s => s.AuthorizationInfo, authorization =>
                    {
                        authorization.OwnsOne(a => a.Internal);
                        authorization.Navigation(a => a.Internal).IsRequired();
                    });
                    selfService.Navigation(s => s.AuthorizationInfo).IsRequired();
                });
                user.Navigation(u => u.SelfService).IsRequired();
                user.HasMany(u => u.UserSessions).WithOne(s => s.User);
            });
        }
    }
}
