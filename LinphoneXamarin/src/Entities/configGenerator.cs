/*
 * Supplies configuration text on demand: one string for the main config and one for the factory
 * config.
 */
namespace LinphoneXamarin.Entities
{
    public interface configGenerator
    {
        string onConfigNeeded();

        string onConfigFactoryNeeded();
    }
}
