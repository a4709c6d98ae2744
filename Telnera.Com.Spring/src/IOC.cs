/*
 * Keeps one static Spring.NET application context built from an XML file and resolves named
 * objects from it, so Initialize must run before GetObject.
 */
using System;
using Spring.Context;
using Spring.Context.Support;

namespace Telnera.Com.Spring
{
    public class IOC
    {
        protected static IApplicationContext m_ApplicationContext;

        public static void Initialize(string filePath)
        {
            // A later call replaces the shared context for every lookup after it.
            m_ApplicationContext = new FileSystemXmlApplicationContext(filePath);
        }

        public static Object GetObject(string objectName)
        {
            return m_ApplicationContext.GetObject(objectName);
        }
    }
}
