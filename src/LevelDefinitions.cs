// The namespace that SelectBoss and SelectLevelBtn name in a using directive. Nothing of the game is
// declared in it; this declaration only makes it exist.
namespace LevelDefinitions
{
}
