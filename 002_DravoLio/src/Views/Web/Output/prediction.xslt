<?xml version="1.0" encoding="utf-8"?>
<!--
  Parameter estimates of a NONMEM result file (<run>.xml, psn.xml): for each estimation step the
  objective function value and one row per THETA and per diagonal OMEGA and SIGMA element with its
  estimate, standard error and relative standard error (when the covariance step gave one).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:nm="http://namespaces.oreilly.com/xmlnut/address" exclude-result-prefixes="nm">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title>Parameter estimates</title>
        <link rel="stylesheet" type="text/css" href="style.css"/>
      </head>
      <body>
        <xsl:for-each select="nm:output/nm:nonmem/nm:problem/nm:estimation">
          <h3>
            <xsl:if test="not(following::nm:estimation)"><xsl:attribute name="id">final</xsl:attribute></xsl:if>
            Problem <xsl:value-of select="../@nm:number"/>, estimation <xsl:value-of select="@nm:number"/>: <xsl:value-of select="nm:estimation_method"/>
          </h3>
          <p>Objective function value: <xsl:value-of select="nm:final_objective_function"/></p>
          <table>
            <tr><th>Parameter</th><th>Estimate</th><th>SE</th><th>RSE (%)</th></tr>
            <xsl:for-each select="nm:theta/nm:val">
              <xsl:call-template name="row">
                <xsl:with-param name="label" select="concat('THETA', @nm:name)"/>
                <xsl:with-param name="estimate" select="."/>
                <xsl:with-param name="se" select="../../nm:thetase/nm:val[@nm:name = current()/@nm:name]"/>
              </xsl:call-template>
            </xsl:for-each>
            <xsl:for-each select="nm:omega/nm:row">
              <xsl:call-template name="row">
                <xsl:with-param name="label" select="concat('OMEGA(', @nm:rname, ',', @nm:rname, ')')"/>
                <xsl:with-param name="estimate" select="nm:col[last()]"/>
                <xsl:with-param name="se" select="../../nm:omegase/nm:row[@nm:rname = current()/@nm:rname]/nm:col[last()]"/>
              </xsl:call-template>
            </xsl:for-each>
            <xsl:for-each select="nm:sigma/nm:row">
              <xsl:call-template name="row">
                <xsl:with-param name="label" select="concat('SIGMA(', @nm:rname, ',', @nm:rname, ')')"/>
                <xsl:with-param name="estimate" select="nm:col[last()]"/>
                <xsl:with-param name="se" select="../../nm:sigmase/nm:row[@nm:rname = current()/@nm:rname]/nm:col[last()]"/>
              </xsl:call-template>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <!-- The RSE is left empty when there is no SE or a value is not a plain number. -->
  <xsl:template name="row">
    <xsl:param name="label"/>
    <xsl:param name="estimate"/>
    <xsl:param name="se"/>
    <tr>
      <th><xsl:value-of select="$label"/></th>
      <td><xsl:value-of select="$estimate"/></td>
      <td><xsl:value-of select="$se"/></td>
      <td>
        <xsl:if test="number($se) = number($se) and number($estimate) = number($estimate) and number($estimate) != 0">
          <xsl:value-of select="format-number(100 * number($se) div number($estimate), '0.0;0.0')"/>
        </xsl:if>
      </td>
    </tr>
  </xsl:template>
</xsl:stylesheet>
