/*
 * Checks that reassigning a held button moves it: button 1 goes from Measure/Stop to Next/Confirm,
 * and Measure/Stop is left with button number 0.
 */
using System.Collections.Generic;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    public class ProgrammableButtonsTests
    {
        [Fact]
        public void A_held_button_moves_to_the_new_function_and_the_old_one_gets_button_0()
        {
            var one = new ProgrammableButton(1, 0);
            var buttons = new ProgrammableButtons("Test", new Dictionary<string, ProgrammableButton> { { "1", one }, { "2", new ProgrammableButton(2, 0) } });
            buttons.AddFunctions(new List<string> { "Measure/Stop", "Next/Confirm" });

            Assert.True(buttons.SetButtonFunction(one, "Measure/Stop"));
            Assert.True(buttons.SetButtonFunction(one, "Next/Confirm"));

            Assert.Equal(1, one.buttonNum);
            Assert.Equal(1, buttons.GetButtonAssociatedWithFunctionName("Next/Confirm").buttonNum);
            Assert.Equal(0, buttons.GetButtonAssociatedWithFunctionName("Measure/Stop").buttonNum);
            // The lookup gets a new ProgrammableButton(1, 0), not the stored instance, so it is
            // expected to match by button number.
            Assert.True(buttons.GetFunctionAssociatedWithButton(new ProgrammableButton(1, 0), out var function));
            Assert.Equal("Next/Confirm", function);
        }
    }
}
