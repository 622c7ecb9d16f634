/*
 * Holds one character's master data, looked up once by id when the object is built, together with
 * a level that can be changed.
 */
namespace Game.Application
{
    public class CharacterStatus
    {
        private CharacterMasterData characterData;

        public CharacterStatus(int id,int level)
        {
            var characterData = Main.MasterDataManager.GetCharacterMasterData(id);
            this.characterData = characterData;
            this.Level = level;
        }

        public int Level { get; set; }
        public CharacterMasterData GetCharacterData()
        {
            return this.characterData;
        }


    }
}
