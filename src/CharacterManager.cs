using System.Collections.Generic;

/// <summary>
/// Level and grade of each character the player owns. A character that is not owned has level 0
/// and grade 0.
/// </summary>
public class CharacterManager
{
    private Dictionary<int, int> levels;

    private Dictionary<int, int> grades;

    public CharacterManager()
    {
        this.levels = new Dictionary<int, int>();
        this.grades = new Dictionary<int, int>();
    }

    public void SetCharacterData(int id, int level, int grade)
    {
        this.levels[id] = level;
        this.grades[id] = grade;
    }

    public int GetCharacterLevel(int id)
    {
        int level;
        return this.levels.TryGetValue(id, out level) ? level : 0;
    }

    public int GetCharacterGrade(int id)
    {
        int grade;
        return this.grades.TryGetValue(id, out grade) ? grade : 0;
    }
}
