/*
 * Drives the FTDI_Test form through its buttons and checks both its controls and the lines that
 * FTD2XX_NET.FTDI prints to standard output. xUnit builds a new instance for each test, so each
 * test starts with its own form, an empty output buffer and FTDI_MODULES cleared. Message boxes
 * and the program's own window are modal, so WithOtherForm uses a timer to inspect and close them,
 * which lets the blocking call return. Tests that change the module count set it before the click
 * that reads it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The forms share one display and Console.Out, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTDI_245BM.Tests
{
    public class FTDI_TestTests : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly FTDI_Test form;

        public FTDI_TestTests()
        {
            // Unset makes AttachedModules report one module. The variable belongs to the whole
            // process, so clearing it here also undoes values left by earlier tests.
            Environment.SetEnvironmentVariable("FTDI_MODULES", null);
            Console.SetOut(output);
            form = new FTDI_Test();
            // PerformClick raises Click only on a control that can be selected, and an unshown
            // form's controls cannot be, so without Show every click would do nothing.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private T Get<T>(string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        private void Click(string name)
        {
            Get<Button>(name).PerformClick();
        }

        private void AssertOpened(string status, bool opened)
        {
            Assert.Equal(status, Get<TextBox>("tB_ModStatus").Text);
            // After a successful open, the Open button must be disabled and the baud-rate combo
            // box and both pin buttons enabled; a failed open must leave the reverse.
            Assert.Equal(!opened, Get<Button>("but_Open").Enabled);
            foreach (string name in new[] { "cB_BaudRate", "but_SetOUT", "but_SetIN" })
                Assert.Equal(opened, form.Controls[name].Enabled);
        }

        // Runs an action that opens another form modally; a timer hands that form to inspect, then closes it.
        private void WithOtherForm(Action action, Action<Form> inspect)
        {
            // A Windows Forms timer ticks on the UI thread. Its ticks are handled inside the modal
            // loop that action blocks in, polling every 100 ms for the new window.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    // The test's own form is skipped, so the first other open form is taken as the
                    // one action showed.
                    if (open == form) continue;
                    // Stopping before inspect keeps a later tick from handling the same form
                    // twice.
                    timer.Stop();
                    inspect(open);
                    // Closing the form ends its modal loop, so action returns.
                    open.Close();
                    return;
                }
            };
            timer.Start();
            action();
            timer.Dispose();
        }

        // Clicks a button that shows a message box and returns the box's text.
        private string ClickForMessage(string name)
        {
            string text = null;
            WithOtherForm(() => Click(name), box =>
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            return text;
        }

        [Fact]
        public void Program_ShowsFormWithTitleIconAndControls()
        {
            Form started = null;
            string title = null;
            int controls = 0;
            bool openEnabled = false, othersEnabled = true;
            // The entry point runs Application.Run, which returns once the timer closes the form
            // it started.
            WithOtherForm(() => typeof(FTDI_Test).Assembly.EntryPoint.Invoke(null, null), open =>
            {
                started = open;
                title = started.Text;
                controls = started.Controls.Count;
                openEnabled = started.Controls["but_Open"].Enabled;
                // The &= leaves true only if all four controls are enabled, so Assert.False checks
                // that at least one of them is disabled.
                foreach (string name in new[] { "but_SetBaudRate", "but_SetOUT", "but_SetIN", "tBar_Out" })
                    othersEnabled &= started.Controls[name].Enabled;
            });

            Assert.IsType<FTDI_Test>(started);
            Assert.Equal("USBMOD-Testprogramm Velradex Systemelektronik", title);
            Assert.Equal(16, started.Icon.Width);
            Assert.Equal(12, controls);
            Assert.True(openEnabled);
            Assert.False(othersEnabled);
        }

        [Fact]
        public void ModuleSearch_ShowsAttachedCount()
        {
            // The count is read again on every call, so setting it before the click is enough.
            Environment.SetEnvironmentVariable("FTDI_MODULES", "2");
            Click("but_ModSuche");
            Assert.Equal("2", Get<TextBox>("tB_ModCount").Text);
        }

        [Fact]
        public void Open_EnablesBaudRateAndPinButtons()
        {
            Click("but_Open");
            AssertOpened("geöffnet", true);
        }

        [Fact]
        public void Open_WithNoModule_ShowsErrorAndKeepsControlsDisabled()
        {
            // With zero modules, OpenByIndex(0) fails because 0 >= 0 and returns
            // FT_DEVICE_NOT_FOUND.
            Environment.SetEnvironmentVariable("FTDI_MODULES", "0");
            Click("but_Open");
            AssertOpened("Fehler!", false);
        }

        [Fact]
        public void SetBaudRate_HandsPickedRateToModule()
        {
            Click("but_Open");
            Get<ComboBox>("cB_BaudRate").SelectedItem = "9600";
            Assert.True(Get<Button>("but_SetBaudRate").Enabled);
            Click("but_SetBaudRate");
            Assert.Contains("Baud rate: 9600", output.ToString());
            Assert.Equal("9600", Get<TextBox>("tB_BaudRate").Text);
            Assert.False(Get<Button>("but_SetBaudRate").Enabled);
        }

        [Fact]
        public void SetBaudRate_RefusedOrNonNumericRate_ShowsError()
        {
            Click("but_Open");
            // "0" is refused by the driver's zero check, and "abc" is not a number.
            foreach (string text in new[] { "0", "abc" })
            {
                // Clearing the box stops the previous round's "Fehler!" from passing this round.
                Get<TextBox>("tB_BaudRate").Text = "";
                Get<ComboBox>("cB_BaudRate").Text = text;
                Click("but_SetBaudRate");
                Assert.Equal("Fehler!", Get<TextBox>("tB_BaudRate").Text);
            }
            Assert.DoesNotContain("Baud rate", output.ToString());
        }

        [Fact]
        public void SetOutputs_SwitchesAllPinsToOutputAndEnablesSlider()
        {
            Click("but_Open");
            Assert.Equal("Alle Pins auf Ausgang", ClickForMessage("but_SetOUT"));
            // Mode 0x01 with mask 0xFF makes all eight pins outputs.
            Assert.Contains("Bit mode: 0x01, mask: 0xFF", output.ToString());
            Assert.True(Get<TrackBar>("tBar_Out").Enabled);
        }

        [Fact]
        public void Slider_DrivesPins()
        {
            Click("but_Open");
            ClickForMessage("but_SetOUT");
            TrackBar slider = Get<TrackBar>("tBar_Out");
            // Setting Value does not raise Scroll, so OnScroll is invoked to raise it. In Write,
            // mask 0xFF gives pins = (0 & 0x00) | (170 & 0xFF) = 0xAA, printed as 10101010.
            slider.Value = 170;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(slider, new object[] { EventArgs.Empty });
            Assert.Contains("D0-D7: 10101010", output.ToString());
        }

        [Fact]
        public void SetInputs_SwitchesAllPinsToInputAndDisablesSlider()
        {
            Click("but_Open");
            ClickForMessage("but_SetOUT");
            Assert.Equal("Alle Pins auf Eingang", ClickForMessage("but_SetIN"));
            // Mask 0x00 leaves no pin driven by Write.
            Assert.Contains("Bit mode: 0x01, mask: 0x00", output.ToString());
            Assert.False(Get<TrackBar>("tBar_Out").Enabled);
        }

        [Fact]
        public void Closing_ClosesModule_AlsoWhenNoneWasOpened()
        {
            using (FTDI_Test unopened = new FTDI_Test())
            {
                unopened.Show();
                unopened.Close();
            }
            // Close on a module that was never opened returns FT_DEVICE_NOT_OPENED without
            // printing, so the output stays empty.
            Assert.Equal("", output.ToString());
            Click("but_Open");
            form.Close();
            Assert.Contains("Module closed", output.ToString());
        }
    }
}
