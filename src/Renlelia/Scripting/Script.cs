using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CSharp;


namespace Renlelia.Scripting
{
	/// <summary>
	/// Представляет фрагмент исполняемого на этапе компиляции кода
	/// </summary>
	/// <remarks>Сам код представляет строку исходного кода, поэтому используется интерпретация без предварительной компиляции исходного кода</remarks>
	public class Script
	{
		/// <summary>
		/// Chosen once from the language in the constructor; every call goes to it.
		/// </summary>
		private _Implementation impl;

		/// <summary>
		/// Возвращает исходный код <see cref="Script"/>
		/// </summary>
		public string Code
		{
			get;
			private set;
		}
		/// <summary>
		/// Возвращает язык <see cref="Script"/>
		/// </summary>
		public Language Language
		{
			get;
			private set;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="code">Исходный код</param>
		/// <param name="lang">Язык</param>
		/// <remarks>
		/// В исходном коде должны присутствовать открытые статические поля, значения которых можно изменять
		/// методом <see cref="SetParameter"/>
		/// Точка входа должна находиться в конструкторе класса Main
		/// </remarks>
		public Script(string code, Language lang)
		{
			switch (lang)
			{
			case Language.CSharp:
				// Compilation happens here, so a bad script throws from the constructor, not from
				// Invoke.
				impl = new _CSImpl(code);
				break;
			default: throw new ArgumentException("lang");
			}
			Code = code;
			Language = lang;
		}

		/// <summary>
		/// Возвращает объект, представляющий открытое статическое поле
		/// </summary>
		/// <param name="name">Имя поля</param>
		/// <returns></returns>
		public object GetParameter(string name)
		{
			return impl.GetParameter(name);
		}
		/// <summary>
		/// Изменяет значение объекта, представляющего статическое открытое поле
		/// </summary>
		/// <param name="name">Имя поля</param>
		/// <param name="value">Объект, который будет представлять поле</param>
		public void SetParameter(string name, object value)
		{
			impl.SetParameter(name, value);
		}
		/// <summary>
		/// Выполняет <see cref="Script"/> с заданным набором параметров
		/// </summary>
		/// <param name="parameters">Набор параметров</param>
		public void Invoke(IEnumerable<KeyValuePair<string, object>> parameters)
		{
			// Parameters are assigned after Initialize and before Run, so the entry point sees
			// them; they are static fields and persist across runs.
			impl.Initialize();

			if (parameters != null)
				foreach (KeyValuePair<string, object> parameter in parameters)
					impl.SetParameter(parameter.Key, parameter.Value);

			impl.Run();
		}

		private abstract class _Implementation
		{
			/// <summary>
			/// Выполняет первоначальную настройку
			/// </summary>
			public abstract void Initialize();
			/// <summary>
			/// Запускает <see cref="Script"/>
			/// </summary>
			public abstract void Run();
			/// <summary>
			/// Возвращает значение открытого статического поля
			/// </summary>
			/// <param name="name">Имя</param>
			/// <returns></returns>
			public abstract object GetParameter(string name);
			/// <summary>
			/// Изменяет значение открытого статического поля
			/// </summary>
			/// <param name="name">Имя</param>
			/// <param name="value">Новый объект</param>
			public abstract void SetParameter(string name, object value);
		}

		private class _CSImpl : _Implementation
		{
			private ConstructorInfo entryPoint;

			public override void Initialize()
			{

			}

			public override void SetParameter(string name, object value)
			{
				// Only public static fields of the generated Main class; an unknown name gives a
				// null FieldInfo and NullReferenceException.
				FieldInfo fieldInfo = entryPoint.DeclaringType.GetField(name, BindingFlags.Static | BindingFlags.Public);
				fieldInfo.SetValue(null, value);
			}

			public override object GetParameter(string name)
			{
				FieldInfo fieldInfo = entryPoint.DeclaringType.GetField(name, BindingFlags.Static | BindingFlags.Public);
				return fieldInfo.GetValue(null);
			}

			public override void Run()
			{
				// Running the script means constructing a new Main instance; the instance is
				// discarded.
				entryPoint.Invoke(null);
			}

			public _CSImpl(string code)
				: base()
			{
				CSharpCodeProvider provider = new CSharpCodeProvider();
				// References every loaded assembly that has a file on disk; dynamic or in-memory
				// ones cannot be passed to the compiler.
				var _assemblies = AppDomain.CurrentDomain.GetAssemblies();
				var assemblies = new List<string>(_assemblies.Length);

				for (int i = 0; i < _assemblies.Length; i++)
					if (!_assemblies[i].IsDynamic && !string.IsNullOrEmpty(_assemblies[i].Location))
						assemblies.Add(_assemblies[i].Location);

				// The snippet becomes the body of class Main, so it must hold member declarations
				// such as a constructor and static fields.
				code = @"
using System;
using System.Collections.Generic;
using System.Text;
class Main{" + code + "}";

				System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters(
					assemblies.ToArray());
				// Loaded into the current AppDomain; each Script adds an assembly that stays until
				// the domain unloads.
				parameters.GenerateInMemory = true;

				System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(parameters, code);

				if (!results.Errors.HasErrors)
				{
					Type t = results.CompiledAssembly.GetType("Main");

					// Also accepts a non-public parameterless constructor; if none exists
					// entryPoint stays null and Run fails.
					entryPoint = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
						null, Type.EmptyTypes, null);
				}
				else
				{
					string errs = "";
					foreach (System.CodeDom.Compiler.CompilerError e in results.Errors)
					{
						errs += e.ToString() + System.Environment.NewLine;
					}
					// All compiler messages, warnings included, are joined into one exception;
					// only errors make the script fail.
					throw new ArgumentException(errs);
				}
			}
		}
	}
}
