/// <summary>
/// What a task or achievement counts; the tables and server settings give it by name.
/// </summary>
public enum TaskType
{
    pve_success,
    soldier_kill_count,
    boss_kill_count,
    boss_level_max_count,
    card_effect_count,
    distance_count,
    diamonds_count,
    cards_owned,
    fever_count,
    building_destroy_count,
    daily_task_finish_count,
    classic_new_record_count,
    coins_used,
}
