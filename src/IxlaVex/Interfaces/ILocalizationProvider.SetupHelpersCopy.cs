/*
 * Contract for looking up strings by integer id, with a readiness flag.
 */
namespace IxlaVex.Interfaces {
    public interface ILocalizationProvider {
        string GetString(int strId);
        bool IsInitialized { get; }
    }
}
