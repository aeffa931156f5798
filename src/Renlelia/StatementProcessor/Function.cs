namespace Renlelia.StatementProcessor
{
    /// <summary>
    /// Scripted function prototype
    /// </summary>
    /// <param name="args">Array with function arguments</param>
    /// <returns>Function result</returns>
    public delegate Object StatementFunction(Object[] args);
}
