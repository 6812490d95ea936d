/*
 * Fish life stages are numbered 0 to 5 from Roe to Elder, so stages compare in age order. A
 * separate enum gives three diet kinds.
 */
#region FishStageEnum
public enum FishStage
{
    Roe = 0,
    Fry = 1,
    Juvenile = 2,
    Adolescent = 3,
    Adult = 4,
    Elder = 5
}
#endregion FishStageEnum
#region FishDietEnum
public enum FishDiet
{
    Omnivore,
    Herbivore,
    Carnivore
}
#endregion FishDietEnum
