/*
 * Creates one instance of each concrete table class of the ZenlaVik.Tables namespace on an open
 * MariaDB connection. It collects every class whose constructor fails or which ends up with no
 * columns, so one run reports all missing or mismatched tables together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ZallaFen.Tests
{
    /// <summary>The shipped schema (006_ZenlaVikTables/sql/mariadb.sql) holds the table of every table class of 006.</summary>
    public class TableSchemaTests
    {
        [Fact]
        public void EveryTableClassFindsItsTable()
        {
            var failures = new List<string>();
            using (IDbConnection con = MariaDb.Open())
            {
                // The table classes, each with its constructor on a connection: the plain (IDbConnection) one, or else the
                // one that takes key values beside the connection (they get 0 or "").
                var classes = typeof(TableHandlerDb).Assembly.GetTypes()
                    .Where(t => t.Namespace == "ZenlaVik.Tables" && !t.IsAbstract && typeof(TableHandlerDb).IsAssignableFrom(t))
                    .Select(t => t.GetConstructors().Select(c => c.GetParameters())
                        .Where(p => p.Any(x => x.ParameterType == typeof(IDbConnection)) && p.All(x => x.ParameterType != typeof(IDbTransaction)))
                        .OrderBy(p => p.Length).Select(p => new { Type = t, Parameters = p }).FirstOrDefault())
                    .Where(c => c != null).OrderBy(c => c.Type.Name).ToList();
                // A floor of 79 classes keeps the test from passing when the filter finds too few
                // classes to check.
                Assert.True(classes.Count >= 79, classes.Count + " table classes");
                foreach (var c in classes)
                {
                    // Each parameter gets a value by its type: the open connection, "" for
                    // strings, and Activator's default instance otherwise, which is 0 for numeric
                    // types.
                    object[] args = c.Parameters.Select(p => p.ParameterType == typeof(IDbConnection) ? con
                        : p.ParameterType == typeof(string) ? "" : Activator.CreateInstance(p.ParameterType)).ToArray();
                    try
                    {
                        var table = (TableHandlerDb)Activator.CreateInstance(c.Type, args);
                        if (table.FieldArray == null || table.FieldArray.Length == 0) failures.Add(c.Type.Name + ": no columns of " + table.Tablename);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Activator wraps a constructor's exception in TargetInvocationException;
                        // the inner message carries the reason.
                        failures.Add(c.Type.Name + ": " + ex.InnerException.Message);
                    }
                }
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
