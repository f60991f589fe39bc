/// <summary>
/// Adds nothing; all behaviour comes from MiniGameSceneController.
/// </summary>
public class MiniGameExplosivesExpertSceneController : MiniGameSceneController
{
}
