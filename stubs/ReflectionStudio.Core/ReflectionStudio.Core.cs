// Stand-in for the ReflectionStudio.Core framework, which hosts the program's documents and is not
// to be had here: only the members that this project calls.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// A screen that the program opens and hands its parameters through SetUp.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<String, Object> dicParamater)
        {
        }
    }
}

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine(ex.Message + Environment.NewLine + message);
        }
    }
}
