/*
 * Exception type carrying only a message, for gameplay rule failures.
 */
using System;

public class GamePlayException : Exception
{
    public GamePlayException(string message) : base(message)
    {
    }
}
