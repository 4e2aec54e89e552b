/*
 * Singleton whose ImportSelected returns a new Import, typed as iGetContents, on each call. The
 * private constructor keeps other code from making instances.
 */
using DataOperations.Interfaces;
namespace DataOperations.Factories
{
    public class FileObjectFactory
    {

        public static FileObjectFactory Instance = new FileObjectFactory();
        private FileObjectFactory()
        {
        }

        public iGetContents ImportSelected()
        {
            
            return new Import();
        }
    }
}
