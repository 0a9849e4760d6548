/*
 * Writes rows of the Regime table from sprRegimeRec over a connection supplied by the caller,
 * which must already be open because neither method opens it. Update and Insert each build their
 * own SQL text and share AddParameters, which binds the thirteen column values; Update then adds
 * @ID to target a single row. Both return the affected-row count from ExecuteNonQuery, so Update
 * gives 0 when no row has that ID.
 */
using System;
using System.Data.SqlClient;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Repositories
{
    /// <summary>
    /// Запись таможенных процедур в таблицу Regime; оба метода возвращают число изменённых строк.
    /// </summary>
    public class GtdRegimeRepository
    {
        /// <summary>
        /// Used only by Insert; the order of these names must match the VALUES list, because the
        /// columns and parameters pair up by position.
        /// </summary>
        private const string Columns = "Direction, Code, Name, Sbor, Duty, Excise, NDS, SborPrefCode, DutyPrefCode, ExcisePrefCode, NDSPrefCode, BeginDate, EndDate";

        private readonly SqlConnection fConnection;

        public GtdRegimeRepository(SqlConnection connection)
        {
            fConnection = connection;
        }

        public int Update(sprRegimeRec rec)
        {
            // Only ID is matched, and every listed column is overwritten, so fields left null in
            // rec become NULL in the row.
            SqlCommand cmd = new SqlCommand("update Regime set Direction = @Direction, Code = @Code, Name = @Name, Sbor = @Sbor, Duty = @Duty, Excise = @Excise, NDS = @NDS, " +
                "SborPrefCode = @SborPrefCode, DutyPrefCode = @DutyPrefCode, ExcisePrefCode = @ExcisePrefCode, NDSPrefCode = @NDSPrefCode, BeginDate = @BeginDate, EndDate = @EndDate where ID = @ID", fConnection);
            AddParameters(cmd, rec);
            // @ID is added after the shared parameters; SqlClient matches text-command parameters
            // by name, so the order does not matter.
            cmd.Parameters.AddWithValue("@ID", rec.ID);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// ID is not in Columns, so rec.ID is ignored here and the table itself supplies the key.
        /// </summary>
        public int Insert(sprRegimeRec rec)
        {
            SqlCommand cmd = new SqlCommand("insert into Regime (" + Columns + ") values (@Direction, @Code, @Name, @Sbor, @Duty, @Excise, @NDS, " +
                "@SborPrefCode, @DutyPrefCode, @ExcisePrefCode, @NDSPrefCode, @BeginDate, @EndDate)", fConnection);
            AddParameters(cmd, rec);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Null reference fields are sent as DBNull.Value, because a parameter whose value is null
        /// counts as not supplied and the command fails; value-typed fields are passed as they are.
        /// </summary>
        private static void AddParameters(SqlCommand cmd, sprRegimeRec rec)
        {
            cmd.Parameters.AddWithValue("@Direction", rec.Direction);
            cmd.Parameters.AddWithValue("@Code", (object)rec.Code ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@Name", (object)rec.Name ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@Sbor", rec.Sbor);
            cmd.Parameters.AddWithValue("@Duty", rec.Duty);
            cmd.Parameters.AddWithValue("@Excise", rec.Excise);
            cmd.Parameters.AddWithValue("@NDS", rec.NDS);
            cmd.Parameters.AddWithValue("@SborPrefCode", (object)rec.SborPrefCode ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@DutyPrefCode", (object)rec.DutyPrefCode ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@ExcisePrefCode", (object)rec.ExcisePrefCode ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@NDSPrefCode", (object)rec.NDSPrefCode ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@BeginDate", rec.BeginDate);
            cmd.Parameters.AddWithValue("@EndDate", (object)rec.EndDate ?? DBNull.Value);
        }
    }
}
