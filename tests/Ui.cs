/*
 * Helpers that let tests drive Windows Forms controls on the test thread. They keep the message
 * loop running while waiting and reach non-public members through reflection. They raise mouse
 * events, answer modal dialogs as they open, and read pixels from a control drawn to a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LineProfiler.Rendering;
using Xunit;

// Every test drives Windows Forms, which wants one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LineProfiler.Tests
{
    static class Ui
    {
        /// <summary>
        /// Paired with DeclaredOnly, these flags let the lookups walk the type hierarchy
        /// themselves, so private members declared on base classes are still found.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Keeps pending messages processed, sleeping 5 ms between passes, until the given time has
        /// passed.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Polls done roughly every 20 ms and fails the test once 5 seconds pass without it turning
        /// true.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Pump(20);
            }
        }

        public static T Get<T>(object o, string name)
        {
            // At each level from the runtime type toward object, a field is tried before a
            // property of the same name; a wrong T throws InvalidCastException.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(o);
                PropertyInfo property = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (property != null)
                    return (T)property.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                // Overloads are matched only by name and argument count, so the first one found
                // with that count is invoked whatever its parameter types.
                MethodInfo method = t.GetMethods(Members | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                if (method != null)
                    return method.Invoke(o, args);
            }
            throw new MissingMethodException(o.GetType().Name, name);
        }

        /// <summary>
        /// Raises a mouse event on c as Windows Forms does, through its protected On... method.
        /// </summary>
        public static void Mouse(Control c, string onEvent, MouseButtons button, PointF at, int delta = 0)
        {
            // Coordinates are rounded to whole pixels and the click count is always 1.
            Call(c, onEvent, new MouseEventArgs(button, 1, (int)Math.Round(at.X), (int)Math.Round(at.Y), delta));
        }

        /// <summary>
        /// Runs act; the modal dialogs that open meanwhile are handed to the answers in turn.
        /// Returns the last dialog answered, or null when none opened.
        /// </summary>
        public static Form AnswerDialog(Action act, params Action<Form>[] answers)
        {
            Form dialog = null;
            int answered = 0;
            // A Windows Forms timer ticks on the UI thread even while act is blocked in a modal
            // dialog's loop. That lets it find and answer each new dialog. With two answers,
            // dialog A gets answers[0]; dialog B then gets answers[1] and stops the timer.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (open == null || open == dialog)
                    return;
                dialog = open;
                if (++answered == answers.Length)
                    timer.Stop();
                answers[answered - 1](dialog);
            };
            timer.Start();
            act();
            timer.Dispose();
            return dialog;
        }

        public static IEnumerable<Control> All(Control c)
        {
            // Lists descendants depth first, each parent before its children, leaving out c
            // itself.
            return c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        public static Color Pixel(Bitmap bitmap, PointF at)
        {
            Point p = at.Round();
            return bitmap.GetPixel(p.X, p.Y);
        }

        public static Bitmap Snap(Control c)
        {
            // The caller owns the returned bitmap and disposes it.
            var bitmap = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bitmap, new Rectangle(Point.Empty, c.Size));
            return bitmap;
        }
    }
}
