/*
 * Adds nothing to StepModel and inherits all of its behaviour.
 */
namespace CalroVio.Model.Welcome
{
    public class WelcomeLearnModel : StepModel
    {
    }
}
