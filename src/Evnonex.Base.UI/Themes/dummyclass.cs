/*
 * Empty public type whose only member is a no-op constructor.
 */
namespace Evnonex.Base.UI.Themes
{
    public class dummyclass
    {
        public dummyclass()
        {

        }
    }
}
