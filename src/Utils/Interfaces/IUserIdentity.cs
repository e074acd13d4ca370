/*
 * Describes a user identity with settable ids, language code and auth name, and read-only name
 * variants.
 */
namespace Utils.Interfaces {
    public interface IUserIdentity {
        int IdUser { get; set; }

        string ShortName { get; }

        int IdAdminUser { get; set; }

        string LangCode { get; set; }

        string AuthName { get; set; }

        string DisplayName { get; }

        string Name { get; }
    }
}
