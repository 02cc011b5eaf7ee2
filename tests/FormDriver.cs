/*
 * Wraps a shown ConfigureUI so tests can reach its private designer fields and private methods by
 * reflection, and press its buttons. After showing, clicking and disposing it pumps
 * Application.DoEvents. That lets handlers queued by those actions run before the test checks
 * anything.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TMS.Configure.Utility;

namespace TMS.Tests
{
    /// <summary>
    /// Opens the utility's form as its start does and reaches the controls the designer made.
    /// </summary>
    sealed class FormDriver : IDisposable
    {
        public readonly ConfigureUI Form;

        public FormDriver()
        {
            Form = new ConfigureUI();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string Name) where T : Control
        {
            // Reads the non-public instance field of that name; a misspelt name makes GetField
            // return null, so the call ends in a NullReferenceException.
            return (T)typeof(ConfigureUI).GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public ComboBox List(string Name) { return Get<ComboBox>(Name); }

        /// <summary>
        /// Works for any control type, since Text is on Control.
        /// </summary>
        public string Text(string Name) { return Get<Control>(Name).Text; }

        public void Click(string Name)
        {
            Get<Button>(Name).PerformClick();
            Application.DoEvents();
        }

        public object Call(string Method, params object[] Args)
        {
            // Picks the overload by the runtime types of the arguments, so a null argument cannot
            // be passed.
            return typeof(ConfigureUI).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance, null,
                Array.ConvertAll(Args, a => a.GetType()), null).Invoke(Form, Args);
        }

        public void Dispose()
        {
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
