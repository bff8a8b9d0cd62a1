// A stand-in for the LZMA SDK's SevenZip.ICodeProgress, for code written against the SDK.
namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}
