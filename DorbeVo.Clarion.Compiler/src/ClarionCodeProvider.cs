/*
 * Defines the choices of target framework and an interface that returns a file's content by its
 * full name.
 */
namespace ClarionCompiler
{
    public enum ETargetFramework
    {
        TF_20,
        TF_30,
        TF_35
    }

    public interface IContentGetter
    {
        string GetContent(string fullFileName);
    };
}
