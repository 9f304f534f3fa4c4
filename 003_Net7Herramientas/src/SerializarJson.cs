using System.Text.Json;

namespace Net7.Herramientas
{
    public static class SerializarJson
    {
        public static string Serializar<TEntity>(TEntity pEntidad) where TEntity : class
        {
            //Definir las opciones de serialización JSON
            var jsonOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = null,        //Sin convertir los nombres de propiedades a minusculas desde C#
                PropertyNameCaseInsensitive = true, //Hacer los nombres de las propiedades indiferentes a mayúsculas/minúsculas       
                WriteIndented = true                //Para hacer los strings JSON más legibles
            };

            return JsonSerializer.Serialize(pEntidad, jsonOptions);
        }

        /// <summary>
        /// A List&lt;T&gt; argument binds to the single-entity overload because it matches TEntity
        /// exactly. This one is picked only when the static type is IEnumerable&lt;TEntity&gt;.
        /// Both write the same JSON array.
        /// </summary>
        public static string Serializar<TEntity>(IEnumerable<TEntity> pEntidad) where TEntity : class
        {
            //Definir las opciones de serialización JSON
            var jsonOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = null,        //Sin convertir los nombres de propiedades a minusculas desde C#
                PropertyNameCaseInsensitive = true, //Hacer los nombres de las propiedades indiferentes a mayúsculas/minúsculas       
                WriteIndented = true                //Para hacer los strings JSON más legibles
            };

            return JsonSerializer.Serialize(pEntidad, jsonOptions);
        }

        public static TEntity? DesSerializar<TEntity>(String pEntidad) where TEntity : class
        {
            //Definir las opciones de serialización JSON
            var jsonOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = null,        //Sin convertir los nombres de propiedades a minusculas desde C#
                PropertyNameCaseInsensitive = true, //Hacer los nombres de las propiedades indiferentes a mayúsculas/minúsculas       
                WriteIndented = true                //Para hacer los strings JSON más legibles
            };

            // JSON "null" returns null. Malformed text, or a shape that does not fit TEntity,
            // throws JsonException.
            return JsonSerializer.Deserialize(pEntidad, typeof(TEntity), jsonOptions) as TEntity;
        }

        public static IEnumerable<TEntity>? DesSerializarList<TEntity>(String pEntidad) where TEntity : class
        {
            //Definir las opciones de serialización JSON
            var jsonOptions = new JsonSerializerOptions()
            {
                PropertyNamingPolicy = null,        //Sin convertir los nombres de propiedades a minusculas desde C#
                PropertyNameCaseInsensitive = true, //Hacer los nombres de las propiedades indiferentes a mayúsculas/minúsculas       
                WriteIndented = true                //Para hacer los strings JSON más legibles
            };

            return JsonSerializer.Deserialize(pEntidad, typeof(IEnumerable<TEntity>), jsonOptions) as IEnumerable<TEntity>;
        }
    }
}
