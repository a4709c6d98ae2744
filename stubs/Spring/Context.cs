// Stand-in for Spring.NET (Spring.Core), which NuGet does not serve. It holds only what
// Telnera.Com.Spring.IOC calls: IApplicationContext.GetObject and FileSystemXmlApplicationContext(path),
// which reads an objects file (<object id="" type="Type, Assembly"><constructor-arg value=""/></object>)
// and creates each object once, on first request.
using System;
using System.Collections;
using System.Xml;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        object GetObject(string name);
    }
}

namespace Spring.Context.Support
{
    public class FileSystemXmlApplicationContext : IApplicationContext
    {
        private readonly Hashtable m_definitions = new Hashtable();
        private readonly Hashtable m_objects = new Hashtable();

        public FileSystemXmlApplicationContext(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode node in doc.GetElementsByTagName("object"))
            {
                m_definitions[node.Attributes["id"].Value] = node;
            }
        }

        public object GetObject(string name)
        {
            lock (m_objects)
            {
                if (m_objects.Contains(name))
                    return m_objects[name];
                XmlNode node = (XmlNode)m_definitions[name];
                // An undefined name throws ArgumentException here, whereas Spring.NET throws
                // NoSuchObjectDefinitionException.
                if (node == null)
                    throw new ArgumentException("No object named '" + name + "' is defined");
                Type type = Type.GetType(node.Attributes["type"].Value, true);
                ArrayList args = new ArrayList();
                foreach (XmlNode child in node.ChildNodes)
                {
                    // Arguments are passed as raw strings without conversion, unlike Spring.NET.
                    if (child.Name == "constructor-arg")
                        args.Add(child.Attributes["value"].Value);
                }
                object obj = Activator.CreateInstance(type, args.ToArray());
                m_objects[name] = obj;
                return obj;
            }
        }
    }
}
