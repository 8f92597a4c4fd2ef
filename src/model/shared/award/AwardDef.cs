/*
 * A reward payload; NewGoldAward builds one that carries only gold.
 */
namespace Assets.game.model.shared.award
{
    public class AwardDef
    {
        public int gold;

        public static AwardDef NewGoldAward(int gold)
        {
            return new AwardDef {gold = gold};
        }
    }
}
