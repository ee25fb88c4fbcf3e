/// <summary>
/// Four values naming a round's phase: waiting for ignition, countdown, flight, game over.
/// </summary>
public enum GameState {
	WaitingIgnition,
	InCountdown,
	Flying,
	GameOver
}
