/*
 * A welcome step that adds nothing to StepModel; all its behaviour is inherited.
 */
using CalroVio.Data;

namespace CalroVio.Model.Welcome
{
    public class WelcomeRegisterModel : StepModel
    {
    }
}
