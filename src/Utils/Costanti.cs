/*
 * Defines enumerations for deployment environment and restaurant filter choices.
 */
namespace SustainableRestaurants.Utils
{
    public enum EAmbiente
    {
        Sviluppo,
        QA,
        Prod,
        DemoSvil
    }

    public enum EFilter
    {
        All,
        FOS,
        FOE,
        Gold
    }
}
