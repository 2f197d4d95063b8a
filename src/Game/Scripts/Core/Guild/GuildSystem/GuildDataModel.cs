/*
 * Holds one browser entry's view data as a pending task, plus flags.
 */
using System.Threading.Tasks;

public class GuildDataModel {
    public Task<GuildViewDataModel> model;
    public bool                     isEmptyModel;
    public int                      selectedGuildIndex;
}
