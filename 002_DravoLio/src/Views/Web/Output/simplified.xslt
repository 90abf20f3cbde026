<?xml version="1.0" encoding="utf-8"?>
<!--
  Simplified output of a NONMEM result file (<run>.xml, psn.xml): for each problem and estimation
  step the method, termination, objective function value and the THETA, OMEGA and SIGMA estimates.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:nm="http://namespaces.oreilly.com/xmlnut/address" exclude-result-prefixes="nm">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title>NONMEM output</title>
        <link rel="stylesheet" type="text/css" href="style.css"/>
      </head>
      <body>
        <table>
          <tr><th>Start</th><td><xsl:value-of select="nm:output/nm:start_datetime"/></td></tr>
          <tr><th>Stop</th><td><xsl:value-of select="nm:output/nm:stop_datetime"/></td></tr>
          <tr><th>CPU time</th><td><xsl:value-of select="nm:output/nm:total_cputime"/></td></tr>
        </table>
        <xsl:for-each select="nm:output/nm:nonmem/nm:problem">
          <h2>Problem <xsl:value-of select="@nm:number"/>: <xsl:value-of select="nm:problem_title"/></h2>
          <xsl:for-each select="nm:estimation">
            <h3>
              <xsl:if test="not(following::nm:estimation)"><xsl:attribute name="id">final</xsl:attribute></xsl:if>
              Estimation <xsl:value-of select="@nm:number"/>: <xsl:value-of select="nm:estimation_method"/>
            </h3>
            <table>
              <tr><th>Termination status</th><td><xsl:value-of select="nm:termination_status"/></td></tr>
              <tr><th>Termination</th><td><pre><xsl:value-of select="nm:termination_information"/></pre></td></tr>
              <tr><th>Objective function value</th><td><xsl:value-of select="nm:final_objective_function"/></td></tr>
            </table>
            <xsl:apply-templates select="nm:theta | nm:omega | nm:sigma"/>
          </xsl:for-each>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="nm:theta">
    <h4>THETA</h4>
    <table>
      <xsl:for-each select="nm:val">
        <tr><th><xsl:value-of select="@nm:name"/></th><td><xsl:value-of select="."/></td></tr>
      </xsl:for-each>
    </table>
  </xsl:template>

  <xsl:template match="nm:omega | nm:sigma">
    <h4><xsl:value-of select="translate(local-name(), 'omegasi', 'OMEGASI')"/></h4>
    <table>
      <xsl:for-each select="nm:row">
        <tr><th><xsl:value-of select="@nm:rname"/></th><xsl:for-each select="nm:col"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
