// Stands in for the FMOD audio engine's core API (namespace FMOD), not rebuilt: result codes only.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_PARAM
    }
}
