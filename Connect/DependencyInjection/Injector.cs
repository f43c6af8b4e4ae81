/*
 * Builds one static Zenject container from the types in the module assemblies and resolves objects
 * through it. The static constructor binds each non-abstract type as a single instance under
 * itself, under every base class up to object, and under those of its interfaces that are among
 * the scanned types. Off mobile, classes with the Android marker attribute are dropped first. The
 * resolved dependency graph can be exported as Graphviz DOT text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Connect.UnityBridge;
using Connect.Logging;
using Connect.Utilities.ExtensionMethods;

using Zenject;

namespace Connect.DependencyInjection
{
	public static class Injector
	{
		static readonly DiContainer container;

		static Injector()
		{
			var types = AllTypesInApplication();

			if (!Device.IsMobile)
			{
				types = types.Where(t => !ModestTree.TypeExtensions.HasAttribute<AndroidClassAttribute>(t));
			}
			
			container = new DiContainer();
			// Interfaces are collected first so that only interfaces from the scanned assemblies
			// get bound, and interfaces from other assemblies are not.
			var interfaces = new HashSet<Type>();
			var concreteTypes = new List<Type>();

			// register all interfaces as well as concrete classes

			types.ForEach(t =>
			{
				// Interfaces are abstract, so they never reach concreteTypes; abstract and static
				// classes are skipped as well.
				if (t.IsInterface)
					interfaces.Add(t);
				if (!t.IsAbstract)
					concreteTypes.Add(t);
			});

			concreteTypes.ForEach(t =>
			{
				container.Bind(t)
					.ToSelf()
					.AsSingle();
				
				var baseType = t.BaseType;

				// Walks the whole inheritance chain, so System.Object is also bound to this type.
				while (baseType != null)
				{
					container.Bind(baseType)
						.To(t)
						.AsSingle();
					baseType = baseType.BaseType;
				}
				
				t.GetInterfaces().ForEach(i =>
				{
					if (!interfaces.Contains(i))
						return;
					
					container.Bind(i)
						.To(t)
						.AsSingle();
				});
			});
		}

		static IEnumerable<Type> AllTypesInApplication()
		{
			var assemblies = Assemblies.GetConnectModuleAssemblies();

			return assemblies.SelectMany(asm =>
			{
				try
				{
					return asm.GetTypes().Where(t => !t.Name.StartsWith("<>"));
				}
				catch (ReflectionTypeLoadException e)
				{
					// An assembly that fails to load contributes no types, so the other assemblies
					// still register.
					Log.Error($"Exception thrown when trying to access types of assembly {asm.FullName}");
					Log.Error(e);
					
					e.LoaderExceptions.ForEach(Log.Error);
					
					return Enumerable.Empty<Type>();
				}
			});
		}

		public static void RegisterInstance<T>(T instance)
		{
			container.Bind<T>().FromInstance(instance);
		}

		public static void Inject(object instance)
		{
			container.Inject(instance);
		}
		
		public static T Resolve<T>()
		{
			return container.Resolve<T>();
		}
		
		public static object Resolve(Type t)
		{
			return container.Resolve(t);
		}

		public static T TryResolve<T>() where T : class
		{
			return container.TryResolve<T>();
		}
		
		public static IEnumerable<T> ResolveAll<T>()
		{
			return container.ResolveAll<T>();
		}

		
		public static string GetDependencies()
		{
			var dependencies = "digraph G {\n";
			
			AllTypesInApplication()
			    .Where(t => !t.IsAbstract)
			    .ForEach(type =>
			    {
				    string typeName = PrettyTypeName(type);
				    
				    // Each dependency contract expands to every type bound to it, which gives one
				    // edge per implementation.
				    container.GetDependencyContracts(type)
				             .SelectMany(container.ResolveTypeAll)
				             .Select(PrettyTypeName)
				             .ForEach(dependencyName =>
				             {
					             dependencies += $"\"{typeName}\" -> \"{dependencyName}\"\n";
				             });
			    });

			dependencies += "}";
			
			return dependencies;
		}
		
		
		static string PrettyTypeName(Type type)
		{
			// For example, Connect.Logging.Foo becomes Logging.Foo.
			return type.Namespace.Replace("Connect.", "") + "." + type.PrettyName();
		}
	}
}
