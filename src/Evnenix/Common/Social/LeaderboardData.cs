namespace Evnenix.Common.Social
{
    /// <summary>
    /// One leaderboard row: name, score, rank and whose row it is.
    /// </summary>
    public class LeaderboardData
    {
        /// <summary>
        /// Player marks the local player, OtherPlayer another player, and Unknown an unset row.
        /// </summary>
        public enum State
        {
            Player,
            OtherPlayer,
            Unknown
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="LeaderboardData"/> class.
        /// </summary>
        /// <param name="score">Score.</param>
        /// <param name="position">Position.</param>
        public LeaderboardData(long score, int position) : this(string.Empty, score, position, State.Unknown)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeaderboardData"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="score">Score.</param>
        /// <param name="position">Position.</param>
        /// <param name="isLocalPlayer">True for the local player's row.</param>
        public LeaderboardData(string name, long score, int position, bool isLocalPlayer) : this(name, score, position, isLocalPlayer ? State.Player : State.OtherPlayer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeaderboardData"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="score">Score.</param>
        /// <param name="position">Position.</param>
        /// <param name="playerState">Player state.</param>
        private LeaderboardData(string name, long score, int position, State playerState)
        {
            Name = name;
            Score = score;
            Position = position;
            PlayerState = playerState;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set;}

        /// <summary>
        /// Gets the score.
        /// </summary>
        public long Score { get; private set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// Gets the player state.
        /// </summary>
        public State PlayerState { get; private set; }
    }
}
