namespace Renlelia.Scripting
{
    /// <summary>Allowed scripted languages</summary>
	public enum Language
	{
        /// <summary>No language. Do not use it</summary>
        Invalide = 0,
		/// <summary>Compiling on C#</summary>
		CSharp,
		/// <summary>Compiling on Visual Basic.NET</summary>
        VBNet
	}
}
