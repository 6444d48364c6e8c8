// Example host: does the platform framework's part for the management-center services. Each line
// of standard input is a request "ClassName.MethodName [json array of arguments]"; each answer is
// one line, the return value as JSON or "error: " and the message of what was thrown.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Kingdee.BOS.MC.ServiceFacade.ServicesStub;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceHost
{
    public static class Program
    {
        public static void Main()
        {
            string line;
            // Runs until standard input ends; blank lines get no answer, so each non-blank request
            // gets exactly one output line.
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(Handle(line.Trim()));
                }
            }
        }

        public static string Handle(string request)
        {
            try
            {
                // Text after the first space must be a JSON array of arguments; with no space
                // there are none. Example: 'Svc.Run [1,"b"]' gives target Svc.Run and two
                // arguments.
                int space = request.IndexOf(' ');
                string target = space < 0 ? request : request.Substring(0, space);
                JArray args = space < 0 ? new JArray() : JArray.Parse(request.Substring(space + 1));
                int dot = target.LastIndexOf('.');
                // Matches public classes by simple name in the assembly holding ObjectIdService;
                // the class part ends at the last dot, and a target without a dot yields an empty
                // name that matches nothing.
                Type type = typeof(ObjectIdService).Assembly.GetTypes()
                    .FirstOrDefault(t => t.IsPublic && t.IsClass && t.Name == target.Substring(0, Math.Max(dot, 0)));
                if (type == null)
                {
                    throw new ArgumentException("unknown class: " + target);
                }
                string name = target.Substring(dot + 1);
                // Argument types are not compared: overloads are tried fewest parameters first,
                // taking the first whose parameters beyond the given count are all optional, so
                // 'Run [1]' picks Run(int) over Run(int, int = 0).
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault(m => m.Name == name && m.GetParameters().Length >= args.Count
                        && m.GetParameters().Skip(args.Count).All(p => p.IsOptional));
                if (method == null)
                {
                    throw new ArgumentException("unknown method: " + target);
                }
                ParameterInfo[] parameters = method.GetParameters();
                // Omitted trailing arguments take declared defaults; Stream and Stream[]
                // parameters get files opened from the given paths, and others are converted from
                // JSON.
                object[] values = parameters.Select((p, i) => i >= args.Count ? p.DefaultValue
                    : p.ParameterType == typeof(Stream) ? File.OpenRead(args[i].ToString())
                    : p.ParameterType == typeof(Stream[]) ? args[i].Select(a => (Stream)File.OpenRead(a.ToString())).ToArray()
                    : args[i].ToObject(p.ParameterType)).ToArray();
                // Instance methods need a constructor taking KDServiceContext; each request gets a
                // new instance.
                object instance = method.IsStatic ? null : Activator.CreateInstance(type, new KDServiceContext());
                return JsonConvert.SerializeObject(method.Invoke(instance, values));
            }
            catch (Exception ex)
            {
                // Reports the invoked method's own exception rather than reflection's wrapper,
                // joining message lines with spaces so the answer stays one line.
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                return "error: " + string.Join(" ", inner.Message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
